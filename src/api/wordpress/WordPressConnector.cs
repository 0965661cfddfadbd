/*
 * Implements JournalConnector for a WordPress blog over the MetaWeblog XML-RPC API. Each operation
 * builds a new WordPressMetaWeblog client from the user's journal URL, and fetch and publish also
 * attach the user's credentials. fetch turns recent posts into a sorted Journal, publish posts
 * entries one by one, and deleteAll fetches first and then deletes each post by its entry ID.
 * publish and deleteAll update the progress bar and text box without null checks, so both must be
 * supplied.
 */
using System;
using System.Windows.Forms;
using System.Net;
using blog2blog.api.interfacedef;
using blog2blog.api.metaweblog;

namespace blog2blog.api.wordpress
{
	class WordPressConnector : JournalConnector
	{
		User user;
		Entry lastSuccessful;
		// Don't let them instantiate w/o data
		private WordPressConnector()
		{

		}

		public WordPressConnector(User user)
		{
			this.user = user;
		}

		public Journal fetch(ProgressBar progressBar, TextBox statusText)
		{
			Journal journal = new Journal();
			WordPressMetaWeblog blog = new WordPressMetaWeblog(user.journalurl.ToString());
			String username = user.username;
			String passwd = user.password;
			blog.Credentials = new System.Net.NetworkCredential(username, passwd);

			// The user name also fills the blog id argument, and the result is read in one call
			// with no paging.
			Post[] postings = blog.getRecentPosts(username, username, passwd, 0);
			foreach (Post p in postings)
			{
				journal.InsertEntry(p);
			}
			journal.Sort();
			return journal;
		}

		public bool publish(ProgressBar progressBar, TextBox downloadTextBox, Journal journal)
		{
			int journalSize = journal.GetEntries().Count;

			WordPressMetaWeblog blog = new WordPressMetaWeblog(user.journalurl.ToString());
			String username = user.username;
			String passwd = user.password;
			blog.Credentials = new System.Net.NetworkCredential(username, passwd);
			foreach (Entry entry in journal.GetEntries())
			{
				Post post = new Post();
				// Labels are not sent: categories stays null and only the title, body and creation
				// date are copied.
				post.categories = null;
				post.title = entry.title;
				post.description = entry.body;
				post.dateCreated = entry.created ;
				blog.newPost(username, username, passwd, post, true);
				// Set after newPost returns, so after an exception it names the last entry that
				// was posted.
				lastSuccessful = entry;
				progressBar.PerformStep();
				progressBar.Refresh();
				downloadTextBox.Text = progressBar.Value.ToString() + " of " + journalSize.ToString();
				downloadTextBox.Refresh();
			}

			return true;
		}

		public bool deleteAll(ProgressBar progressBar, TextBox statusText)
		{
			Journal journal = this.fetch(progressBar, statusText);

			WordPressMetaWeblog blog = new WordPressMetaWeblog(user.journalurl.ToString());
			int journalSize = 0;
			progressBar.Maximum = journalSize = journal.GetEntries().Count;

			foreach (Entry entry in journal.GetEntries())
			{
				blog.deletePost("ignored", entry.entryID, user.username, user.password, true);
				progressBar.PerformStep();
				progressBar.Refresh();
				statusText.Text = progressBar.Value.ToString() + " of " + journalSize.ToString();
				statusText.Refresh();
			}
			return true;
		}

		public int journalEntryCount()
		{
			return -1;
		}

		public Entry getLastSuccessful()
		{
			return this.lastSuccessful;
		}
	}
}
