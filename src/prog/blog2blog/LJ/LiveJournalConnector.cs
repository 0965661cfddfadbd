using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using blog2blog.api.interfacedef;
using blog2blog.res;
using CookComputing.XmlRpc;

namespace blog2blog.api.livejournal
{
	/// <summary>
	/// LiveJournalConnector downloads the entries of a specified journal block by block,
	/// publishes entries to it and clears it.
	/// </summary>
	internal class LiveJournalConnector : JournalConnector
	{
		/// <summary>
		/// Subtracted from each earliest time so the "lastsync" bound falls before that item's own
		/// timestamp rather than on it.
		/// </summary>
		private static TimeSpan oneSecond= new TimeSpan(0, 0, 1);
		private SyncItemCollection syncItems;
		private User user;
		/// <summary>
		/// Static, so every new connector overwrites the offset used by all instances.
		/// </summary>
		private static TimeSpan firstTimeOffset;
		
		// back-dated posting
		private bool postsBackDated;

		// entry published last time
		private Entry lastSuccessful;

		private LiveJournalConnector()
		{
		}

		public LiveJournalConnector(User user)
		{
			this.user= user;
			((XmlRpcClientProtocol) LiveJournal.LiveJournalInterface).Url= user.journalurl.ToString();
			this.syncItems= null;
			this.postsBackDated= true;

			Random r = new Random();
			// random time spacing for the first transfer
			int minutes= r.Next(1, 10);

			// Random.Next excludes its upper bound, so the offset is 1 to 9 minutes. Example:
			// earliest item 12:00:00 with a 5 minute offset gives a first bound of 11:54:59.
			firstTimeOffset = new TimeSpan(0, minutes, 0);
		}

		//Fetch all posts, and populate the data structures
		public Journal fetch(ProgressBar progressBar, TextBox statusText)
		{
			Journal journal= new Journal();

			// Sync items are fetched once and reused by later fetches until journalEntryCount
			// reloads them.
			if ( syncItems == null ) { 
				getSyncItems(); 
			}
			
			// total entries to fetch
			int EntriesToDownLoad = syncItems.itemsToDownload();
			
			int EntriesLeft = syncItems.itemsToDownload() ;

			// earliestDateTime(false) also marks the earliest pending item as downloaded, so each
			// call here, at 80 and at 99 consumes one item.
			DateTime earlyDateTime = syncItems.earliestDateTime(false)- oneSecond- firstTimeOffset;

			int newTotalEntryCount = 1;

			int totalItemCount = 0;
			// count the number of download calls
			int numberOfDownloadCalls = 0;

			try
			{
				// Stops when nothing is pending or when a pass marks no new items.
				while (EntriesLeft > 0 && newTotalEntryCount > 0)
				{
					numberOfDownloadCalls= numberOfDownloadCalls + 1;
					
					XmlRpcStruct result= LiveJournal.geteventsSync(user.username, user.password, earlyDateTime);
					
					journal.InsertEntries(result);
					
					journal.MarkDownloadedSyncItems(ref syncItems);
					
					earlyDateTime = syncItems.earliestDateTime(false)- oneSecond;
					
					EntriesLeft= syncItems.itemsToDownload();
					
					// Example: 100 to download and 40 left after the first call gives 60 new and
					// 60 total; 10 left next time gives 100-10-60 = 30 new and 90 total.
					newTotalEntryCount = EntriesToDownLoad - EntriesLeft - totalItemCount;
					
					totalItemCount = EntriesToDownLoad - EntriesLeft;
					
					// Advances the bar by the number of items newly marked in this pass.
					progressBar.Step= newTotalEntryCount;
					progressBar.PerformStep();

					statusText.Text= totalItemCount.ToString() + " of " + EntriesToDownLoad.ToString();
					statusText.Refresh();
				}
			}
			catch (Exception e)
			{
				String s= "Failure to get all entries from Livejournal.\n";

				s= s+ "I only fetched items earlier than date " + syncItems.earliestDateTime(false).ToString();
				s+= "\nYou may want to review the entries and publish at your discretion";
				s= s+ "\n" + e.Message;

				MessageBox.Show(s);
			}

			// Also reached after a failure, so the caller gets whatever was fetched, sorted.
			journal.Sort();

			return journal;
		}

		public bool publish(ProgressBar progressBar, TextBox downloadTextBox, Journal journal)
		{
			// Entries to upload count
			int numEntries= journal.GetEntries().Count;

			//Enumerate through all of the entries in the view
			foreach(Entry entry in journal.GetEntries())
			{
				// Entries are posted as back-dated only when the connector setting and the journal
				// both allow it.
				LiveJournal.postevent(user.username, user.password, entry.body, entry.title, entry.published, postsBackDated && journal.hasBackDatedPosts());
				
				// Set only after postevent returns. If a post throws, the exception leaves publish
				// and this still holds the previous entry.
				lastSuccessful= entry;

				progressBar.PerformStep();
				progressBar.Refresh();

				downloadTextBox.Text= progressBar.Value.ToString() + " of " + numEntries.ToString(); 
				downloadTextBox.Refresh();
			}
			return true;
		}

		public void setArePostsBackDated(bool postsBackDated)
		{
			this.postsBackDated= postsBackDated;
		}

		public bool deleteAll(ProgressBar progressBar, TextBox statusText)
		{
			Journal journal= fetch(progressBar, statusText);
			deleteJournal(journal, progressBar, statusText);

			return true;
		}

		// Delete a journal
		public void deleteJournal(Journal journalToDelete, ProgressBar progressBar, TextBox statusText)
		{
			// Each entry is emptied by an edit with an empty body and subject, which LiveJournal
			// treats as deleting the entry.
			int numPosts= 0;

			progressBar.Maximum= numPosts= journalToDelete.GetEntries().Count;
			progressBar.Value= 0;

			//Enumerate through all of the entries in the view
			foreach(Entry entry in journalToDelete.GetEntries())
			{
				// get id of the post and remove the posting content.
				LiveJournal.editevent(user.username, user.password, entry.entryID, "", "", DateTime.Now);

				progressBar.PerformStep();
				progressBar.Refresh();

				statusText.Text= progressBar.Value.ToString() + " of " + numPosts.ToString(); 
				statusText.Refresh();
			}
		}

		private void getSyncItems()
		{
			syncItems = LiveJournal.syncitems(user.username, user.password);
		}

		// total post number
		public int journalEntryCount()
		{
			// Reloads the sync items, which clears the download marks a later fetch depends on.
			getSyncItems();
			return syncItems.Count;
		}

		// Get the last entry successfully published
		public Entry getLastSuccessful()
		{
			return lastSuccessful;
		}
	}
}
