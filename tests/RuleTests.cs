/*
 * Checks the rules beneath the jobs without a server: selector grouping and ticking, sync item
 * bookkeeping, turning LiveJournal event structs into entries, entry matching and ordering, and
 * the MD5 helper's output format. All inputs are built in memory, and LiveJournal replies are
 * assembled by hand as XmlRpcStruct values.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CookComputing.XmlRpc;
using Xunit;

namespace blog2blog.tests
{
	// The rules that the jobs rest on.
	public class RuleTests
	{
		/// <summary>
		/// The instant the literal time strings in the test data parse to at second zero;
		/// assertions add offsets to it.
		/// </summary>
		private static readonly DateTime noon = new DateTime(2007, 2, 2, 12, 0, 0);

		[Fact]
		public void SelectorGroupsBy50HidesPrivateEntriesAndSetsTheTicks()
		{
			Journal journal = BlogServer.MakeJournal(60);
			journal.GetEntries()[5].privateentry = true;
			// With true, all 60 entries appear, the private one included.
			using (BloggerSelectItemsView view = new BloggerSelectItemsView(journal, true, "publish"))
			{
				Assert.Equal(60, view.Controls.OfType<TreeView>().Single().Nodes[0].Nodes.Cast<TreeNode>().Sum(n => n.Nodes.Count));
			}
			using (BloggerSelectItemsView view = new BloggerSelectItemsView(journal, false, "publish"))
			{
				TreeNode all = view.Controls.OfType<TreeView>().Single().Nodes[0];
				// With false, the private entry is hidden, so 59 entries fill groups of 50 and 9.
				Assert.Equal(new[] { 50, 9 }, all.Nodes.Cast<TreeNode>().Select(n => n.Nodes.Count));
				Assert.DoesNotContain(journal.GetEntries()[5], all.Nodes[0].Nodes.Cast<TreeNode>().Select(n => n.Tag));
				all.Nodes[1].Nodes[0].Checked = false;
				// Shown first because PerformClick does nothing on a button that can't be
				// selected.
				view.Show();
				view.Controls.Find("BloggerSelectionFinishButton", false).Cast<Button>().Single().PerformClick();
				Assert.False(view.isCanceled);
				Assert.False(((Entry)all.Nodes[1].Nodes[0].Tag).selectedForAction);
				// All entries but the unticked one are selected, the hidden private entry
				// included: 60 minus 1.
				Assert.Equal(59, journal.GetEntries().Count(e => e.selectedForAction));
			}
			using (BloggerSelectItemsView view = new BloggerSelectItemsView(journal, false, "publish"))
			{
				view.Show();
				view.Controls.Find("BloggerSelectionCancelButton", false).Cast<Button>().Single().PerformClick();
				// Cancel leaves isCanceled set.
				Assert.True(view.isCanceled);
			}
		}

		[Fact]
		public void SyncItemCollectionKeepsJournalEntriesAndGivesTheEarliestUndownloaded()
		{
			SyncItemCollection items = new SyncItemCollection();
			items.InsertSyncItemsLogOnly(new SyncItem[] {
				new SyncItem("L-1", "create", "2007-02-02 12:00:02"),
				new SyncItem("C-7", "create", "2007-02-02 12:00:00"),
				new SyncItem("L-2", "create", "2007-02-02 12:00:01"),
				new SyncItem("L-3", "update", "2007-02-02 12:00:03") });
			// The C-7 item is dropped and only the three L- items are kept.
			Assert.Equal(3, items.Count);
			Assert.Equal(3, items.itemsToDownload());

			// each call takes the earliest not downloaded and marks it downloaded
			Assert.Equal(noon.AddSeconds(1), items.earliestDateTime(false));
			Assert.Equal(2, items.itemsToDownload());
			Assert.Equal(noon.AddSeconds(2), items.earliestDateTime(false));
			// With true, downloaded items count again: earliest +1 s, and the latest is L-3 at +3
			// s.
			Assert.Equal(noon.AddSeconds(1), items.earliestDateTime(true));
			Assert.Equal(noon.AddSeconds(3), items.mostRecentDateTime(true));
		}

		private static XmlRpcStruct LiveJournalEvent(int itemid, string subject, string security, string taglist)
		{
			XmlRpcStruct ljEvent = new XmlRpcStruct();
			ljEvent["itemid"] = itemid;
			// Item n gets minute n, so item 3 is read as noon plus three minutes.
			ljEvent["eventtime"] = "2007-02-02 12:0" + itemid + ":00";
			ljEvent["event"] = "event " + itemid;
			if (subject != null)
			{
				ljEvent["subject"] = subject;
			}
			if (security != null)
			{
				ljEvent["security"] = security;
			}
			XmlRpcStruct props = new XmlRpcStruct();
			if (taglist != null)
			{
				props["taglist"] = taglist;
			}
			// Props are always present, while taglist, subject and security are optional.
			ljEvent["props"] = props;
			return ljEvent;
		}

		[Fact]
		public void JournalTakesLiveJournalEventsOnceAndMarksTheirSyncItems()
		{
			XmlRpcStruct reply = new XmlRpcStruct();
			reply["events"] = new object[] {
				LiveJournalEvent(1, "first", "private", null),
				LiveJournalEvent(2, null, "usemask", "cats, dogs"),
				LiveJournalEvent(3, "third", null, null) };
			Journal journal = new Journal();
			journal.InsertEntries(reply);
			// Inserting the same reply twice still gives three entries, one per itemid.
			journal.InsertEntries(reply);

			Assert.Equal(new[] { "1", "2", "3" }, journal.GetEntries().Select(e => e.entryID));
			// Both private and usemask mark an entry private; an entry with no security field is
			// not.
			Assert.Equal(new[] { true, true, false }, journal.GetEntries().Select(e => e.privateentry));
			// A missing subject becomes an empty title.
			Assert.Equal("", journal.GetEntries()[1].title);
			// The taglist is split at commas with the spaces trimmed.
			Assert.Equal(new[] { "cats", "dogs" }, journal.GetEntries()[1].labels);
			Assert.Equal(noon.AddMinutes(3), journal.GetEntries()[2].published);

			SyncItemCollection items = new SyncItemCollection();
			foreach (string item in new[] { "L-1", "L-2", "L-3", "L-4" })
			{
				items.Add(new SyncItem(item, "create", "2007-02-02 12:00:00"));
			}
			// L-1 to L-3 match the three entries and are marked downloaded; only L-4 is left.
			journal.MarkDownloadedSyncItems(ref items);
			Assert.Equal(1, items.itemsToDownload());
			Assert.False(items[3].isDownloaded());

			// back-dated when an entry was published before now
			Assert.True(journal.hasBackDatedPosts());
			Journal future = new Journal();
			future.GetEntries().Add(new Entry(1, "t", "b", DateTime.Now.AddDays(1), DateTime.Now.AddDays(1), DateTime.Now.AddDays(1)));
			// An entry dated tomorrow is not back-dated.
			Assert.False(future.hasBackDatedPosts());
		}

		[Fact]
		public void EntriesCompareByPublicationDateAndMatchWithin20Seconds()
		{
			Entry entry = new Entry(1, "title", "body", noon, noon, noon);
			entry.labels.AddRange(new[] { "a", "b" });
			Func<int, Entry> copy = seconds =>
			{
				// A different ID and label order, and a published time shifted by the given
				// seconds.
				Entry other = new Entry("x", "title", "body", noon.AddSeconds(seconds), noon.AddSeconds(seconds), noon);
				other.labels.AddRange(new[] { "b", "a" });
				return other;
			};
			// 20 seconds apart still matches, 21 does not; label order is ignored.
			Assert.True(entry.Equivalence(copy(20)));
			Assert.False(entry.Equivalence(copy(21)));
			Entry relabelled = copy(0);
			relabelled.labels[0] = "c";
			// A changed label breaks the match.
			Assert.False(entry.Equivalence(relabelled));
			// Equals is false for a separately built copy, even though Equivalence holds.
			Assert.False(entry.Equals(copy(0)));

			Journal journal = new Journal();
			journal.GetEntries().AddRange(new[] { copy(30), entry, copy(-30) });
			journal.Sort();
			// Sort orders entries by publication date, oldest first.
			Assert.Equal(new[] { noon.AddSeconds(-30), noon, noon.AddSeconds(30) }, journal.GetEntries().Select(e => e.published));
		}

		[Fact]
		public void MD5WrapperGivesLowercaseHex()
		{
			// The expected value is lowercase hex with no separators, because the wrapper removes
			// BitConverter's dashes.
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", MD5Wrapper.MD5_string("abc"));
		}
	}
}
