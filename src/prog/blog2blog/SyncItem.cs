using System;

namespace blog2blog
{
	/// <summary>
	/// A value type: a copy changed with setIsDownloaded leaves the stored element unchanged. The
	/// stored one must be replaced.
	/// </summary>
	public struct SyncItem
	{
		
		public String item;

		public String action;		// "action" : ("create" |"update" | "delete")

		public String time;			// "time" : <string containing W3 profile of the ISO8601 format>

		/// <summary>
		/// Starts false in the constructor. Only setIsDownloaded changes it.
		/// </summary>
		private bool downloaded;

		public SyncItem(String item, String action, String time) {
			this.item= item;
			this.action= action;
			this.time= time;
			this.downloaded= false;
		}

		// sets false if item has not been downloaded yet
		public void setIsDownloaded(bool downld) {
			this.downloaded= downld;
		}

		// returns true if item has been downloaded
		public bool isDownloaded() {
			return downloaded;
		}
	}
}
