/*
 * Carries one reply's item array alongside its count and total fields.
 */
namespace blog2blog
{
	// LiveJournal's syncitems reply
	public struct SyncItemsResponse
	{
		public SyncItem[] syncitems;
		public int count;
		public int total;
	}
}
