/*
 * Runs each connector's publish, fetch, count and delete cycle against the shared stub server,
 * then the failure paths and a full round trip through the main window. Every connector gets a
 * User whose URL points at its service's stub endpoint. Tests that publish delete what they sent
 * before finishing, because the server's state is shared by the whole collection. Blogger tests
 * use different blog names in the feed path to keep their posts apart.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using blog2blog.api.blogger;
using blog2blog.api.interfacedef;
using blog2blog.api.livejournal;
using blog2blog.api.wordpress;
using Xunit;

namespace blog2blog.tests
{
	// The jobs, through the connectors and windows as the program joins them, against stubs/blogserver.py.
	[Collection("blogserver")]
	public class JobTests
	{
		/// <summary>
		/// Injected by xUnit; the same instance for every test in the collection.
		/// </summary>
		private readonly BlogServer server;

		public JobTests(BlogServer server)
		{
			this.server = server;
		}

		private User LiveJournalUser(string name, string password)
		{
			return new User(name, password, server.Url + "/interface/xmlrpc");
		}

		private User BloggerUser(string blog, string password)
		{
			// The user is fixed; only the blog name in the feed path changes.
			return new User("goog", password, server.Url + "/feeds/" + blog + "/posts/default");
		}

		private User WordPressUser(string name, string password)
		{
			return new User(name, password, server.Url + "/xmlrpc.php");
		}

		[Fact]
		public void LiveJournalPublishFetchCountDeleteAll()
		{
			Journal sent = BlogServer.MakeJournal(3);
			JournalConnector connector = new LiveJournalConnector(LiveJournalUser("lj", "ljpass"));
			Assert.True(connector.publish(BlogServer.Bar(), new TextBox(), sent));
			// Same checks reference identity: the connector hands back the very object of the last
			// entry sent.
			Assert.Same(sent.GetEntries()[2], connector.getLastSuccessful());

			BlogServer.AssertEquivalent(sent, connector.fetch(BlogServer.Bar(), new TextBox()));
			Assert.Equal(3, connector.journalEntryCount());
			// A separate static call with its own login confirms the total, independent of the
			// connector's state.
			Assert.Equal(3, LiveJournal.getTotalEntries("lj", "ljpass"));

			// with back-dating off, an entry older than the journal's latest is refused
			LiveJournalConnector notBackDated = new LiveJournalConnector(LiveJournalUser("lj", "ljpass"));
			notBackDated.setArePostsBackDated(false);
			// The journal already holds entries one, two and three days old, so a new entry dated
			// two days ago is older than its latest and must be refused.
			Assert.ThrowsAny<Exception>(() => notBackDated.publish(BlogServer.Bar(), new TextBox(), BlogServer.MakeJournal(2)));

			connector.deleteAll(BlogServer.Bar(), new TextBox());
			Assert.Equal(0, connector.journalEntryCount());
		}

		[Fact]
		public void BloggerPublishFetchPagesCountDeleteAll()
		{
			// Thirty entries with two labels each, so the comparison also covers labels, which
			// Equivalence checks.
			Journal sent = BlogServer.MakeJournal(30, "travel", "food");
			JournalConnector connector = new BloggerConnector(BloggerUser("bloggerjob", "googpass"));
			Assert.True(connector.publish(BlogServer.Bar(), new TextBox(), sent));
			Assert.Same(sent.GetEntries()[29], connector.getLastSuccessful());

			BlogServer.AssertEquivalent(sent, connector.fetch(BlogServer.Bar(), new TextBox()));
			Assert.Equal(30, connector.journalEntryCount());

			connector.deleteAll(BlogServer.Bar(), new TextBox());
			Assert.Equal(0, connector.journalEntryCount());
		}

		[Fact]
		public void WordPressPublishFetchCountDeleteAll()
		{
			Journal sent = BlogServer.MakeJournal(3);
			JournalConnector connector = new WordPressConnector(WordPressUser("wp", "wppass"));
			Assert.True(connector.publish(BlogServer.Bar(), new TextBox(), sent));
			Assert.Same(sent.GetEntries()[2], connector.getLastSuccessful());

			BlogServer.AssertEquivalent(sent, connector.fetch(BlogServer.Bar(), new TextBox()));
			// The WordPress connector reports -1 instead of a count, so deletion is confirmed
			// below by fetching.
			Assert.Equal(-1, connector.journalEntryCount());

			connector.deleteAll(BlogServer.Bar(), new TextBox());
			Assert.Empty(connector.fetch(BlogServer.Bar(), new TextBox()).GetEntries());
		}

		[Fact]
		public void FailedPublishNamesTheLastEntryThatWentOut()
		{
			JournalConnector[] connectors = new JournalConnector[] {
				new LiveJournalConnector(LiveJournalUser("lj", "ljpass")),
				new BloggerConnector(BloggerUser("failedjob", "googpass")),
				new WordPressConnector(WordPressUser("wp", "wppass")) };
			foreach (JournalConnector connector in connectors)
			{
				// the second entry can't be sent: XML has no such character
				Journal journal = BlogServer.MakeJournal(2);
				journal.GetEntries()[1].body = "\u0001";
				// Publish stops at the bad entry and throws rather than returning false.
				Assert.ThrowsAny<Exception>(() => connector.publish(BlogServer.Bar(), new TextBox(), journal));
				// Only the first entry went out, so it is the last successful one.
				Assert.Same(journal.GetEntries()[0], connector.getLastSuccessful());
				// Removes that first entry so the next connector and later tests start clean.
				connector.deleteAll(BlogServer.Bar(), new TextBox());
			}
		}

		[Fact]
		public void WrongPasswordReachesTheCaller()
		{
			Exception refused = Assert.ThrowsAny<Exception>(() => new LiveJournalConnector(LiveJournalUser("lj", "wrong")).fetch(BlogServer.Bar(), new TextBox()));
			// The server's fault text reaches the caller unchanged; for Blogger only the throw is
			// checked.
			Assert.Equal("Invalid password", refused.Message);
			refused = Assert.ThrowsAny<Exception>(() => new WordPressConnector(WordPressUser("wp", "wrong")).fetch(BlogServer.Bar(), new TextBox()));
			Assert.Equal("Bad login/pass combination.", refused.Message);
			Assert.ThrowsAny<Exception>(() => new BloggerConnector(BloggerUser("bloggerjob", "wrong")).fetch(BlogServer.Bar(), new TextBox()));
		}

		[Fact]
		public void MainWindowFetchesAndPublishesTheTickedEntries()
		{
			Journal sent = BlogServer.MakeJournal(2);
			// Seeds WordPress with two entries as the source for the window's fetch.
			new WordPressConnector(WordPressUser("wp", "wppass")).publish(BlogServer.Bar(), new TextBox(), sent);

			using (MainForm form = new MainForm())
			{
				form.Show();
				// Fields and values pair up by index; Find searches nested controls and [0] takes
				// the first match.
				string[] fields = { "fromService", "fromUsername", "fromPassword", "fromURL", "toService", "toUsername", "toPassword", "toURL" };
				string[] values = { "WordPress", "wp", "wppass", server.Url + "/xmlrpc.php", "LiveJournal", "lj", "ljpass", server.Url + "/interface/xmlrpc" };
				for (int i = 0; i < fields.Length; i++)
				{
					form.Controls.Find(fields[i], true)[0].Text = values[i];
				}
				// The status check on the next line relies on the click handler finishing before
				// PerformClick returns.
				form.Controls.Find("fetchButton", true).Cast<Button>().Single().PerformClick();
				Assert.Equal("2 entries fetched", form.Controls.Find("statusTextBox", true)[0].Text);

				// the selector: untick the first entry, then Finish
				Timer answer = new Timer();
				// A Windows Forms timer ticks through the UI thread's message loop, so it can act
				// on the selector while the publish click is still inside its handler; it checks
				// every 100 ms.
				answer.Interval = 100;
				answer.Tick += delegate
				{
					BloggerSelectItemsView selector = Application.OpenForms.OfType<BloggerSelectItemsView>().FirstOrDefault();
					if (selector != null)
					{
						// Stopped first, so the selector is driven only once.
						answer.Stop();
						// Root node, first group, first entry; the result checked below shows this
						// is the first entry sent.
						selector.Controls.OfType<TreeView>().Single().Nodes[0].Nodes[0].Nodes[0].Checked = false;
						selector.Controls.Find("BloggerSelectionFinishButton", false).Cast<Button>().Single().PerformClick();
					}
				};
				answer.Start();
				form.Controls.Find("publishButton", true).Cast<Button>().Single().PerformClick();
				// One of the two entries was left ticked.
				Assert.Equal("1 entries published", form.Controls.Find("statusTextBox", true)[0].Text);
			}

			// Only the second entry sent should have reached LiveJournal; both services are then
			// emptied.
			Journal expected = new Journal();
			expected.GetEntries().Add(sent.GetEntries()[1]);
			JournalConnector liveJournal = new LiveJournalConnector(LiveJournalUser("lj", "ljpass"));
			BlogServer.AssertEquivalent(expected, liveJournal.fetch(BlogServer.Bar(), new TextBox()));
			liveJournal.deleteAll(BlogServer.Bar(), new TextBox());
			new WordPressConnector(WordPressUser("wp", "wppass")).deleteAll(BlogServer.Bar(), new TextBox());
		}
	}
}
