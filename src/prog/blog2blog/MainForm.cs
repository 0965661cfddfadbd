/*
 * Builds a two-sided window in code and runs the three connector operations from its buttons.
 * Fetch builds a connector from the From fields and keeps the Journal it returns in a field.
 * Publish requires that field: the user ticks entries in a selection dialog, the ticked ones are
 * copied into a fresh Journal, and that Journal is sent through a connector built from the To
 * fields. Delete All uses the To fields alone. Each handler sizes the progress bar first, passes
 * it and the status box to the connector, and turns any exception into a message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using blog2blog.api.blogger;
using blog2blog.api.interfacedef;
using blog2blog.api.livejournal;
using blog2blog.api.wordpress;

namespace blog2blog
{
	/// <summary>
	/// The main window: fetches the From journal, publishes the chosen entries to the To journal,
	/// or deletes every entry of the To journal.
	/// </summary>
	public class MainForm : Form
	{
		// the journal last fetched
		private Journal journal;

		private ComboBox fromService;
		private TextBox fromUser;
		private TextBox fromPassword;
		private TextBox fromUrl;
		private ComboBox toService;
		private TextBox toUser;
		private TextBox toPassword;
		private TextBox toUrl;
		private CheckBox includePrivateCheckBox;
		private Button fetchButton;
		private Button publishButton;
		private Button deleteAllButton;
		private ProgressBar progressBar;
		private TextBox statusTextBox;

		public MainForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Windows Forms needs its UI thread in a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(new MainForm());
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Controls.Add(CreateSide("From", 8, out fromService, out fromUser, out fromPassword, out fromUrl));
			this.Controls.Add(CreateSide("To", 296, out toService, out toUser, out toPassword, out toUrl));

			this.includePrivateCheckBox = new CheckBox();
			this.includePrivateCheckBox.Name = "includePrivateCheckBox";
			this.includePrivateCheckBox.Text = "Include private entries";
			this.includePrivateCheckBox.Location = new Point(8, 144);
			this.includePrivateCheckBox.Size = new Size(280, 24);
			this.Controls.Add(this.includePrivateCheckBox);

			this.fetchButton = CreateButton("fetchButton", "Fetch", 8, new EventHandler(this.fetchButton_Click));
			this.publishButton = CreateButton("publishButton", "Publish", 104, new EventHandler(this.publishButton_Click));
			this.deleteAllButton = CreateButton("deleteAllButton", "Delete All", 200, new EventHandler(this.deleteAllButton_Click));

			this.progressBar = new ProgressBar();
			this.progressBar.Location = new Point(8, 216);
			this.progressBar.Size = new Size(568, 20);
			this.Controls.Add(this.progressBar);

			this.statusTextBox = new TextBox();
			this.statusTextBox.Name = "statusTextBox";
			this.statusTextBox.ReadOnly = true;
			this.statusTextBox.Location = new Point(8, 244);
			this.statusTextBox.Size = new Size(568, 20);
			this.Controls.Add(this.statusTextBox);

			this.ClientSize = new Size(584, 272);
			this.Name = "MainForm";
			this.Text = "blog2blog";
			this.ResumeLayout(false);
		}

		// a group with the service, user name, password and URL of one side
		private GroupBox CreateSide(string side, int left, out ComboBox service, out TextBox user, out TextBox password, out TextBox url)
		{
			GroupBox group = new GroupBox();
			group.Text = side;
			group.Location = new Point(left, 8);
			group.Size = new Size(280, 132);

			service = new ComboBox();
			service.DropDownStyle = ComboBoxStyle.DropDownList;
			service.Items.AddRange(new object[] { "LiveJournal", "Blogger", "WordPress" });
			service.SelectedIndex = 0;
			user = new TextBox();
			password = new TextBox();
			password.PasswordChar = '*';
			url = new TextBox();

			Control[] fields = new Control[] { service, user, password, url };
			string[] labels = new string[] { "Service", "User name", "Password", "URL" };
			for (int i = 0; i < fields.Length; i++)
			{
				Label label = new Label();
				label.Text = labels[i];
				// Rows are 27 pixels apart, and each field sits 2 pixels above its label, so row 2
				// has its label at y 74 and its field at y 72.
				label.Location = new Point(8, 20 + i * 27);
				label.Size = new Size(72, 20);
				// The name joins side and label, so "From" with "User name" gives "fromUserName".
				fields[i].Name = side.ToLower() + labels[i].Replace(" ", "");
				fields[i].Location = new Point(84, 18 + i * 27);
				fields[i].Size = new Size(188, 20);
				group.Controls.Add(label);
				group.Controls.Add(fields[i]);
			}
			return group;
		}

		private Button CreateButton(string name, string text, int left, EventHandler click)
		{
			Button button = new Button();
			button.Name = name;
			button.Text = text;
			button.Location = new Point(left, 176);
			button.Size = new Size(88, 28);
			button.Click += click;
			this.Controls.Add(button);
			return button;
		}

		// the connector of one side's service, for its user
		private JournalConnector CreateConnector(ComboBox service, TextBox user, TextBox password, TextBox url)
		{
			// All three fields are required for every service; the exception's message reaches the
			// user through each handler's message box.
			if (user.Text == "" || password.Text == "" || url.Text == "")
			{
				throw new Exception("Please fill in the user name, password and URL.");
			}
			User journalUser = new User(user.Text, password.Text, url.Text);
			// The cases follow the order of the Items added in CreateSide, and any index past 1
			// means WordPress.
			switch (service.SelectedIndex)
			{
				case 0:
					return new LiveJournalConnector(journalUser);
				case 1:
					return new BloggerConnector(journalUser);
				default:
					return new WordPressConnector(journalUser);
			}
		}

		// readies the progress bar; a negative count is unknown
		private void ResetProgress(int count)
		{
			progressBar.Value = 0;
			progressBar.Step = 1;
			// With an unknown count, Maximum keeps whatever value it had from the previous
			// operation.
			if (count >= 0)
			{
				progressBar.Maximum = count;
			}
		}

		#region Event Handlers

		private void fetchButton_Click(object sender, EventArgs e)
		{
			try
			{
				JournalConnector connector = CreateConnector(fromService, fromUser, fromPassword, fromUrl);
				// The count is asked for before fetching so that Maximum is set before fetch steps
				// the bar.
				ResetProgress(connector.journalEntryCount());
				// The field changes only once fetch returns; if fetch throws, the earlier journal
				// stays available to Publish.
				journal = connector.fetch(progressBar, statusTextBox);
				statusTextBox.Text = journal.GetEntries().Count + " entries fetched";
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Fetch failed");
			}
		}

		private void publishButton_Click(object sender, EventArgs e)
		{
			if (journal == null)
			{
				MessageBox.Show("Please fetch a journal first.", "Publish");
				return;
			}
			// The loop below reads each entry's selectedForAction flag after this dialog closes;
			// isCanceled abandons the whole publish.
			BloggerSelectItemsView selector = new BloggerSelectItemsView(journal, includePrivateCheckBox.Checked, "publish");
			selector.ShowDialog(this);
			if (selector.isCanceled)
			{
				return;
			}

			// the ticked entries; private ones only when asked
			Journal chosen = new Journal();
			foreach (Entry entry in journal.GetEntries())
			{
				// A ticked private entry is still dropped unless the box is checked, so a ticked
				// private entry with the box clear is not sent.
				if (entry.selectedForAction && (!entry.privateentry || includePrivateCheckBox.Checked))
				{
					chosen.GetEntries().Add(entry);
				}
			}

			// It is declared outside the try so the catch can ask for the last entry published; it
			// stays null if CreateConnector threw.
			JournalConnector connector = null;
			try
			{
				connector = CreateConnector(toService, toUser, toPassword, toUrl);
				ResetProgress(chosen.GetEntries().Count);
				// When publish returns false, no message is shown and the status text stays as the
				// connector left it.
				if (connector.publish(progressBar, statusTextBox, chosen))
				{
					statusTextBox.Text = chosen.GetEntries().Count + " entries published";
				}
			}
			catch (Exception ex)
			{
				Entry last = connector == null ? null : connector.getLastSuccessful();
				// For example: The last entry published was "Trip" of followed by that entry's
				// published date.
				string where = last == null ? "No entry was published." : "The last entry published was \"" + last.title + "\" of " + last.published;
				MessageBox.Show(ex.Message + "\n" + where, "Publish failed");
			}
		}

		private void deleteAllButton_Click(object sender, EventArgs e)
		{
			try
			{
				JournalConnector connector = CreateConnector(toService, toUser, toPassword, toUrl);
				// The count comes from the To journal, the one being emptied.
				ResetProgress(connector.journalEntryCount());
				connector.deleteAll(progressBar, statusTextBox);
				statusTextBox.Text = "All entries deleted";
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "Delete All failed");
			}
		}

		#endregion
	}
}
