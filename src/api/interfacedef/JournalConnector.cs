using System.Windows.Forms;


namespace blog2blog.api.interfacedef
{
	// This is to provide a common interface to expose journal uploads.
	interface JournalConnector
	{
		// return the number of journal entries in the remote connection
		int journalEntryCount();

		// Fetches all the entries for a given journal.
		Journal fetch(ProgressBar progressBar, TextBox statusText);

		// Publishes a complete journal object to the remote journal
		bool publish(ProgressBar progressBar, TextBox statusText, Journal journal);

		// deletes all journals
		bool deleteAll(ProgressBar progressBar, TextBox statusText);

		// returns the last successful entry;
		Entry getLastSuccessful();
	}
}
