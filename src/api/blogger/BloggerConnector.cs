/*
 * Moves journal entries to and from a Blogger blog through the Google Data client, implementing
 * JournalConnector. Each public operation first calls initBloggerConnection, which builds a new
 * Service and FeedQuery for the user's feed. GetBloggerEntries then pages through that feed, and
 * as a side effect it refreshes totalEntries from the server's total count. fetch and deleteAll
 * use that count to size their paging. publish records each inserted entry in lastSuccessful, so a
 * caller can see where an interrupted upload stopped.
 */
using System;
using System.Windows.Forms;

using Google.GData.Client;
using blog2blog.api.interfacedef;

namespace blog2blog.api.blogger
{
	class BloggerConnector : JournalConnector
	{
		private User user;
		private FeedQuery feedQuery;
		private Service service;
		private GDataCredentials networkCredential;
		/// <summary>
		/// Server-reported total from the most recent feed query; every GetBloggerEntries call
		/// overwrites it, so it can change partway through a fetch.
		/// </summary>
		private int totalEntries;
		/// <summary>
		/// Last entry that publish inserted without an exception; it is reset to null at the start
		/// of each publish.
		/// </summary>
		private Entry lastSuccessful;

		private BloggerConnector()
		{ }

		public BloggerConnector(User user)
		{
			this.user = user;
			this.lastSuccessful = null;
			this.totalEntries = 0;
		}

		/// <summary>
		/// Opens a new connection and returns the feed's total count from one query, not the size
		/// of the page it returned.
		/// </summary>
		public int journalEntryCount()
		{
			initBloggerConnection();
			AtomFeed feed = service.Query(feedQuery);
			return feed.TotalResults;
		}

		/*
		 * initializes the connection to Blogger via Google Data APIs
		 * At the time of this writing (02 Feb 2007)
		 * these were throwing random exceptions
		 * http://code.google.com/p/dotnet-gdata/issues/detail?id=69
		 */
		private void initBloggerConnection()
		{
			// Recreated on each call, so paging values set on an earlier query do not carry over.
			feedQuery = new FeedQuery();
			service = new Service("blogger", _clientname);
			service.RequestFactory.UseSSL = false;
			string clientLoginUrl = new Config().clientLoginUrl;
			// A non-empty configured login URL replaces the authentication handler, and an empty
			// one keeps the library default; the cast requires the service's request factory to be
			// a GDataGAuthRequestFactory.
			if (clientLoginUrl != "")
			{
				((GDataGAuthRequestFactory)service.RequestFactory).Handler = clientLoginUrl;
			}

			networkCredential = new GDataCredentials(user.username, user.password);
			service.Credentials = networkCredential;

			feedQuery.Uri = user.journalurl;
		}

		public Journal fetch(ProgressBar progressBar, TextBox downloadTextBox)
		{
			Journal jrnl = new Journal();

			initBloggerConnection();

			// The first call reads at most 25 entries but also sets totalEntries; if the blog
			// holds more, the query is repeated from index 1, asking for all of them.
			AtomEntryCollection entries = GetBloggerEntries();
			if (this.totalEntries > entries.Count)
			{
				entries = GetBloggerEntries(1, this.totalEntries);
			}

			if (downloadTextBox != null)
			{ downloadTextBox.Visible = true; }

			if (progressBar != null)
			{
				progressBar.Visible = true;
				progressBar.Value = 0;
				progressBar.Minimum = 0;
				progressBar.Maximum = totalEntries;
				progressBar.Step = 1;
			}

			int entryCount = this.totalEntries;
			int processed = this.totalEntries;
			// Pages until the count is used up, a page adds nothing, or the server returns no
			// entries. Example: with 60 entries and a server that returns 25 per page, the first
			// pass leaves entryCount 35 and the next start index at 60 - 35 + 1 = 26, the second
			// leaves 10 and starts at 51, and the third brings it to 0.
			while (entryCount > 0 && processed > 0 && entries.Count > 0)
			{
				processed = processEntries(progressBar, downloadTextBox, ref jrnl, entries);
				entryCount = entryCount - processed;
				int i = this.totalEntries - entryCount + 1;
				entries = GetBloggerEntries(i, this.totalEntries);
			}
			// totalEntries here is the count from the last query, so an entry added remotely
			// during the fetch also shows up as a shortfall.
			if (totalEntries > jrnl.GetEntries().Count)
			{
				throw new Exception("Unable to fetch All entries: " + (totalEntries - jrnl.GetEntries().Count) + " remain");
			}

			return jrnl;
		}

		public bool publish(ProgressBar progressBar, TextBox downloadTextBox, Journal journal)
		{
			this.lastSuccessful = null;
			initBloggerConnection();

			int journalSize = journal.GetEntries().Count;
			// More than 50 entries triggers an OK/Cancel prompt, and Cancel returns false before
			// anything is sent.
			if (journalSize > 50)
			{
				string message = "To prevent abuse, blogger limited the number of posts per day per blog.\n";
				message += "It comes out to about 50 in a 24 hour period. \n";
				message += "You are attempting to publish " + journalSize.ToString() + " entries\n";
				message += "Press OK to continue, Cancel to Abort";

				DialogResult warning = MessageBox.Show(message, "Blogger Post Limit Warning", MessageBoxButtons.OKCancel);
				if (warning == DialogResult.Cancel)
				{
					return false;
				}
			}

			foreach (Entry entry in journal.GetEntries())
			{
				AtomEntry newEntry = new AtomEntry();
				newEntry.Title.Text = entry.title;
						newEntry.Content.Content = entry.body;
						newEntry.Content.Type = "html";
						newEntry.Published=entry.published;
						newEntry.Updated=entry.updated;
						// Each label becomes an Atom category tagged with the Blogger category
						// scheme.
						foreach (String lbl in entry.labels)
						{
							AtomCategory c = new AtomCategory(lbl);
							c.Scheme = "http://www.blogger.com/atom/ns#" ;
							newEntry.Categories.Add(c);
						}
				// An insert that throws is retried once; a second failure propagates, which leaves
				// lastSuccessful on the previous entry.
				try
				{
					service.Insert(user.journalurl, newEntry);
				}
				catch (Exception)
				{
					service.Insert(user.journalurl, newEntry);
				}
				this.lastSuccessful = entry;
				if (progressBar != null)
				{
					progressBar.PerformStep();
					progressBar.Refresh();
				}
				if (downloadTextBox != null)
				{
					downloadTextBox.Text = progressBar.Value.ToString() + " of " + journalSize.ToString();
					downloadTextBox.Refresh();
				}
			}

			return true;
		}

		public bool deleteAll(ProgressBar progressBar, TextBox downloadTextBox)
		{

			// journalEntryCount opens the connection again, so the initial count comes from a
			// second new query.
			initBloggerConnection();
			int journalSize = this.journalEntryCount();

			AtomEntryCollection entries = GetBloggerEntries();
			if (journalSize > entries.Count)
			{
				entries = GetBloggerEntries(1, journalSize);
			}
			// Each pass deletes the current page and then queries again from index 1, because the
			// entries left are read again from the start; the loop stops when a query returns no
			// entries.
			do
			{
				foreach (AtomEntry entry in entries)
				{
					entry.Delete();
					if (progressBar != null)
					{
						progressBar.PerformStep();
					}
					if (downloadTextBox != null)
					{
						downloadTextBox.Text = progressBar.Value.ToString() + " of " + journalSize.ToString();
						downloadTextBox.Refresh();
					}
				}
				entries = GetBloggerEntries(1, journalSize);
			} while (journalSize > 0 && entries.Count > 0);

			return false;
		}

		public Entry getLastSuccessful()
		{
			return this.lastSuccessful;
		}
		/*
		 * returns the entries from the journal given parameters
		 * @param entryIndex the start index (note index starts oat 1 instead of 0)
		 * @param entriesToFetch the number of entries to fetch
		 * @see GetBloggerEntries();
		 */
		private AtomEntryCollection GetBloggerEntries(int entryIndex, int entriesToFetch)
		{
			// Needs initBloggerConnection to have run first, since it reuses that method's
			// feedQuery and service and leaves this paging set on the query.
			feedQuery.NumberToRetrieve = entriesToFetch;
			feedQuery.StartIndex = entryIndex;
			AtomFeed feed = null;
			try
			{
				feed = service.Query(feedQuery);
			}
			catch (Exception)
			{
				// the service fails intermittently, so retry once
				feed = service.Query(feedQuery);
			}

			// Overwritten on every query, so callers see the latest server total.
			totalEntries = feed.TotalResults;

			return feed.Entries;
		}

		private AtomEntryCollection GetBloggerEntries()
		{
			// Default page of 25 entries starting at index 1.
			return GetBloggerEntries(1, 25);
		}

		private int processEntries(ProgressBar progressBar, TextBox downloadTextBox, ref Journal journal, AtomEntryCollection entries)
		{
			// Returns how many entries were inserted, which fetch uses to advance its start index;
			// the journal reference itself is never replaced.
			int count = 0;

			foreach (AtomEntry entry in entries)
			{
				journal.InsertEntry(entry);
				count++;

				if (progressBar != null)
				{
					progressBar.PerformStep();
					progressBar.Refresh();
				}
				if (downloadTextBox != null)
				{
					downloadTextBox.Text = progressBar.Value.ToString() + " of " + totalEntries.ToString();
					downloadTextBox.Refresh();
				}
			}

			return count;
		}

		/// <summary>
		/// Client name passed to the Service constructor, read once when the class is first used.
		/// </summary>
		private static readonly string _clientname =
		   ConstReader.GetString("_clientname");
	}
}
