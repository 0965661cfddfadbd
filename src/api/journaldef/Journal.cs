/*
 * Gathers entries from three reply shapes (MetaWeblog posts, Atom entries and LiveJournal
 * getevents structs) into one list of Entry objects. Callers can then sort that list, ask whether
 * any entry is back-dated, and mark matching sync items as downloaded. GetEntries hands out the
 * list itself, so whatever a caller adds to it, as the main window does when building a journal of
 * chosen entries, lands in this journal. Only the LiveJournal path skips IDs it already holds; the
 * other two inserts add whatever they are given.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using blog2blog.api.metaweblog;
using CookComputing.XmlRpc;
using Google.GData.Client;

namespace blog2blog
{
	// The entries of one journal, whatever service they came from.
	public class Journal
	{
		/// <summary>
		/// A sync item's name is this prefix followed by an entry ID, and MarkDownloadedSyncItems
		/// matches on exactly that concatenation.
		/// </summary>
		private static readonly string _logentryprefix = ConstReader.GetString("_logentryprefix");

		private List<Entry> entries = new List<Entry>();

		public List<Entry> GetEntries()
		{
			return entries;
		}

		// orders the entries by publication date
		public void Sort()
		{
			entries.Sort();
		}

		// a MetaWeblog post
		public void InsertEntry(Post post)
		{
			// A MetaWeblog post carries only its creation date, so that one value fills all three
			// date arguments.
			Entry entry = new Entry(post.postid, post.title, post.description, post.dateCreated, post.dateCreated, post.dateCreated);
			if (post.categories != null)
			{
				entry.labels.AddRange(post.categories);
			}
			entries.Add(entry);
		}

		// a Blogger entry
		public void InsertEntry(AtomEntry atomEntry)
		{
			Entry entry = new Entry(atomEntry.Id.AbsoluteUri, atomEntry.Title.Text, atomEntry.Content.Content,
				atomEntry.Published, atomEntry.Published, atomEntry.Updated);
			foreach (AtomCategory category in atomEntry.Categories)
			{
				entry.labels.Add(category.Term);
			}
			entries.Add(entry);
		}

		// the events of LiveJournal's getevents reply; an item already held is skipped
		public void InsertEntries(XmlRpcStruct result)
		{
			foreach (XmlRpcStruct ljEvent in (object[])result["events"])
			{
				string itemid = ljEvent["itemid"].ToString();
				// Skipping held IDs lets several getevents replies be fed into one journal without
				// adding an entry twice.
				if (entries.Exists(delegate(Entry e) { return e.entryID == itemid; }))
				{
					continue;
				}
				// Only this layout parses, e.g. "2009-03-01 14:05:00"; any other layout throws
				// FormatException and stops the whole loop.
				DateTime eventtime = DateTime.ParseExact((string)ljEvent["eventtime"], "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
				string subject = ljEvent.ContainsKey("subject") ? (string)ljEvent["subject"] : "";
				Entry entry = new Entry(itemid, subject, (string)ljEvent["event"], eventtime, eventtime, eventtime);
				// Either of these two security values marks the entry private; any other value, or
				// none, leaves it public.
				entry.privateentry = "private".Equals(ljEvent["security"]) || "usemask".Equals(ljEvent["security"]);

				XmlRpcStruct props = ljEvent["props"] as XmlRpcStruct;
				if (props != null && props.ContainsKey("taglist"))
				{
					// A taglist of "a, b" gives the labels "a" and "b"; an empty taglist still
					// yields one empty label.
					foreach (string tag in ((string)props["taglist"]).Split(','))
					{
						entry.labels.Add(tag.Trim());
					}
				}
				entries.Add(entry);
			}
		}

		// marks downloaded the sync item of each entry held
		public void MarkDownloadedSyncItems(ref SyncItemCollection syncItems)
		{
			for (int i = 0; i < syncItems.Count; i++)
			{
				SyncItem syncItem = syncItems[i];
				if (entries.Exists(delegate(Entry e) { return _logentryprefix + e.entryID == syncItem.item; }))
				{
					syncItem.setIsDownloaded(true);
					syncItems[i] = syncItem;
				}
			}
		}

		// true when an entry was published before now
		public bool hasBackDatedPosts()
		{
			return entries.Exists(delegate(Entry e) { return e.published < DateTime.Now; });
		}
	}
}
