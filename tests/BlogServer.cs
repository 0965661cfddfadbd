/*
 * Starts the Python stub blog server once per xUnit collection, shares it with every test class in
 * the "blogserver" collection, and kills it when the collection is disposed. The constructor
 * climbs from the test binaries' folder to the directory holding the stub script, launches it with
 * three user/password pairs, and blocks until it prints its first line. Static helpers build dated
 * journals, compare a fetched journal with an expected one, and make progress bars for connector
 * calls.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace blog2blog.tests
{
	// stubs/blogserver.py on 127.0.0.1 at the port of App.config, for the tests of one collection
	public class BlogServer : IDisposable
	{
		/// <summary>
		/// Built from the same ServerPort setting that is passed as --port, so clients and server
		/// agree.
		/// </summary>
		public readonly string Url = "http://127.0.0.1:" + ConfigurationManager.AppSettings["ServerPort"];
		private readonly Process process;

		public BlogServer()
		{
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			while (!File.Exists(Path.Combine(dir, "stubs/blogserver.py")))
			{
				// A trailing slash is trimmed because GetDirectoryName would otherwise return the
				// same directory and the loop would not climb.
				dir = Path.GetDirectoryName(dir.TrimEnd('/'));
			}
			// These pairs are the credentials the job tests log in with.
			ProcessStartInfo start = new ProcessStartInfo("python3", "stubs/blogserver.py --port " + ConfigurationManager.AppSettings["ServerPort"]
				+ " --user lj:ljpass --user goog:googpass --user wp:wppass");
			start.WorkingDirectory = dir;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			process = Process.Start(start);
			// it prints a line once it listens
			process.StandardOutput.ReadLine();
		}

		public void Dispose()
		{
			process.Kill();
			process.WaitForExit();
		}

		// entries a day apart at whole minutes before now, each with the labels given
		public static Journal MakeJournal(int count, params string[] labels)
		{
			Journal journal = new Journal();
			// For count 3, entries fall at 09:30 three, two and one days ago: all before now,
			// oldest first, with all three dates equal.
			DateTime first = DateTime.Now.Date.AddDays(-count).AddHours(9).AddMinutes(30);
			for (int i = 0; i < count; i++)
			{
				DateTime date = first.AddDays(i);
				Entry entry = new Entry(i, "Entry " + i, "<p>Body of entry " + i + "</p>", date, date, date);
				entry.labels.AddRange(labels);
				journal.GetEntries().Add(entry);
			}
			return journal;
		}

		public static void AssertEquivalent(Journal expected, Journal actual)
		{
			// Sorts the fetched journal in place, so pairs line up by index with an expected
			// journal that is already oldest first.
			actual.Sort();
			List<Entry> got = actual.GetEntries();
			Assert.Equal(expected.GetEntries().Count, got.Count);
			for (int i = 0; i < got.Count; i++)
			{
				Assert.True(expected.GetEntries()[i].Equivalence(got[i]), "entry " + i + " differs: " + got[i].title);
			}
		}

		public static ProgressBar Bar()
		{
			ProgressBar bar = new ProgressBar();
			bar.Step = 1;
			return bar;
		}
	}

	/// <summary>
	/// Links the collection name to the fixture, so one server serves the whole collection and its
	/// tests don't run in parallel.
	/// </summary>
	[CollectionDefinition("blogserver")]
	public class BlogServerCollection : ICollectionFixture<BlogServer>
	{
	}
}
