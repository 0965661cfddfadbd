using System;
using System.Text;
using System.Collections;
using blog2blog.res;

namespace blog2blog
{
	/// <summary>
	/// Typed list of SyncItem with date queries over the pending items.
	/// </summary>
	[Serializable()]
	public class SyncItemCollection: System.Collections.CollectionBase
	{
		private static readonly string _logentryprefix = ConstReader.GetString("_logentryprefix");

		public SyncItem this[int index]
		{
			get 
			{ 
				// Returns a copy. Change it, then assign it back through the setter.
				return ((SyncItem)List[index]);  
			}
			set 
			{ 
				List[index] = value; 
			}
		}

		public int Add(SyncItem value)
		{
			return List.Add(value);
		}
		
		public int IndexOf(SyncItem value)
		{
			// Boxed structs compare field by field, including the download flag, so a marked item
			// does not match an unmarked copy.
			return (List.IndexOf(value));
		}

		public void Insert(int index, SyncItem value)
		{
			List.Insert(index, value);
		}

		public void Remove(SyncItem value)
		{
			List.Remove(value);
		}

		public Boolean Contains(SyncItem value)
		{
			// If value is not of type SyncItem, this will return false.
			return (List.Contains(value));
		}

		protected override void OnValidate(Object value)
		{
			base.OnValidate(value);

			if (!(value is SyncItem))
				throw new ArgumentException("Collection only supports SyncItem objects.");
		}

		/// <summary>
		/// Returns DateTime.MinValue when no item qualifies.
		/// </summary>
		public DateTime mostRecentDateTime(bool ConsiderDownloaded)
		{
			DateTime recentDateTime= DateTime.MinValue;
			DateTime candidate;

			foreach (SyncItem si in List)
			{
				// if we choose to include the synchronization items 
				// that where downloaded, or if the item has not been downloaded
				if (ConsiderDownloaded || !si.isDownloaded())
				{
					candidate= DateTime.Parse(si.time);
					if (recentDateTime<candidate)
						recentDateTime= candidate;
				}
			}
			return recentDateTime;
		}

		/// <summary>
		/// Returns the earliest time and marks that item as downloaded, moving it to the end of the
		/// list. Returns DateTime.MaxValue when nothing qualifies.
		/// </summary>
		public DateTime earliestDateTime(bool ConsiderDownloaded)
		{
			int indexCandidate= 0;
			DateTime earliestDateTime= DateTime.MaxValue;

			// DateTime is IFormattable, IComparable and consequently implements 
			// IComparable and a CompareTo. Therefore we can compare dates using 
			// the CompareTo(DateTime t) or Compare(DateTime t1, DateTime t2), or the >= operator
			for (int i=0; i<List.Count; i++)
			{
				if (!ConsiderDownloaded)
				{
					if (((SyncItem)List[i]).isDownloaded())
					{
						continue;
					}
				}
				DateTime candidate= DateTime.Parse(((SyncItem)List[i]).time);
	
				if (earliestDateTime>candidate)
				{
					earliestDateTime= candidate;
					indexCandidate= i;
				}
			}

			// An empty list returns DateTime.MaxValue without marking anything.
			if (List.Count == 0)
				return earliestDateTime;

			// Take out the syncItem we found, update its download state, and put it back in
			// why? because this item doesn't allow us to download the non-LJ posts

			SyncItem si= (SyncItem) List[indexCandidate];
			// Removed and re-added because changing the struct in place would only change a copy.
			List.RemoveAt(indexCandidate);

			si.setIsDownloaded(true);
			List.Add(si);

			return earliestDateTime;
		}
		
		// populate old posts, which are log entries
		public void InsertSyncItemsLogOnly(SyncItem[] items)
		{
			// Keeps only items whose id starts with the configured log prefix.
			foreach (SyncItem s in items)
			{
				// We only get the type of logs that have this string as a prefix
				if (s.item.StartsWith(_logentryprefix))
				{
					this.List.Add(s);
				}
			}
		}

		// fill in the collection
		public void InsertSyncItems(SyncItem[] items)
		{
			foreach (SyncItem s in items)
			{
				this.List.Add(s);
			}
		}

		public int itemsToDownload()
		{
			int count= 0;

			foreach(SyncItem s in List)
			{
				if (!s.isDownloaded())
				{
					++count;
				}
			}

			return count;
		}
	}
}
