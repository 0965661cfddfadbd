/*
 * Wraps the LiveJournal XML-RPC interface in static calls that each authenticate by challenge and
 * response and build a parameter struct for one remote method. Every request first runs
 * SetupTransaction, which fetches a fresh challenge and derives the response from it and the
 * password. The real call then goes through the shared LiveJournalInterface proxy. syncitems pages
 * through the sync list by moving a lastsync cursor forward, and getTotalEntries sums the per-day
 * counts from getdaycount. LiveJournalConnector sets the proxy URL and uses these calls to fetch,
 * post and blank entries.
 */
using System;
using System.Text;
using System.Windows.Forms;
using CookComputing.XmlRpc;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using blog2blog.res;

namespace blog2blog
{
	public class LiveJournal
	{
		/// <summary>
		/// One proxy shared by every static call and by LiveJournalConnector, which sets its Url; a
		/// later connector's URL replaces the earlier one for all calls.
		/// </summary>
		internal static ILiveJournal LiveJournalInterface = (ILiveJournal)
			XmlRpcProxyGen.Create(typeof(ILiveJournal));

		/// <summary>
		/// Client name sent as clientversion in every request, read once by key through
		/// ConstReader.
		/// </summary>
		private static readonly string _clientname = ConstReader.GetString("_clientname");

		public LiveJournal()
		{
		}

		/// <summary>
		/// Runs before every call, so each API call costs two round trips; auth_response is MD5 of
		/// the challenge joined to MD5 of the password.
		/// </summary>
		private static void SetupTransaction(string password, ref string challenge, ref string auth_response)
		{
			((XmlRpcClientProtocol) LiveJournalInterface).KeepAlive = false;
			((XmlRpcClientProtocol) LiveJournalInterface).XmlEncoding = Encoding.UTF8;

			challenge = GetChallenge();
			auth_response = MD5Wrapper.MD5_string(challenge + MD5Wrapper.MD5_string(password));
		}

		public static string GetChallenge()
		{
			string challenge = "";
			XmlRpcStruct result;

			result = LiveJournalInterface.getchallenge();
			challenge = (string)result["challenge"];
			return challenge;
		}

		/// <summary>
		/// Asks for the last lastn entries before beforedate; the date is sent as text with seconds
		/// and no time zone.
		/// </summary>
		public static XmlRpcStruct getevents(string username, string password, int lastn, DateTime beforedate)
		{
			string challenge = "", auth_response = "";

			SetupTransaction(password, ref challenge, ref auth_response);

			XmlRpcStruct parameters = new XmlRpcStruct();
			parameters.Add("username", username);
			parameters.Add("auth_method", "challenge");
			parameters.Add("auth_challenge", challenge);
			parameters.Add("auth_response", auth_response);
			parameters.Add("ver", 1);
			parameters.Add("clientversion", _clientname);

			parameters.Add("selecttype", "lastn");
			parameters.Add("howmany", lastn);
			parameters.Add("beforedate", beforedate.ToString("yyyy-MM-dd HH:mm:ss"));

			return LiveJournalInterface.getevents(parameters);
		}

		/// <summary>
		/// Same request as the overload above but with no beforedate limit.
		/// </summary>
		public static XmlRpcStruct getevents(string username, string password, int lastn)
		{
			string challenge = "", auth_response = "";

			SetupTransaction(password, ref challenge, ref auth_response);

			XmlRpcStruct parameters = new XmlRpcStruct();
			parameters.Add("username", username);
			parameters.Add("auth_method", "challenge");
			parameters.Add("auth_challenge", challenge);
			parameters.Add("auth_response", auth_response);
			parameters.Add("ver", 1);
			parameters.Add("clientversion", _clientname);

			parameters.Add("selecttype", "lastn");
			parameters.Add("howmany", lastn);

			return LiveJournalInterface.getevents(parameters);
		}

		/// <summary>
		/// Requests entries by sync selection with no lastsync value.
		/// </summary>
		public static XmlRpcStruct geteventsSync(string username, string password)
		{
			string challenge = "", auth_response = "";

			SetupTransaction(password, ref challenge, ref auth_response);

			XmlRpcStruct parameters = new XmlRpcStruct();
			parameters.Add("username", username);
			parameters.Add("auth_method", "challenge");
			parameters.Add("auth_challenge", challenge);
			parameters.Add("auth_response", auth_response);
			parameters.Add("ver", 1);
			parameters.Add("clientversion", _clientname);
			parameters.Add("selecttype", "syncitems");

			return LiveJournalInterface.getevents(parameters);
		}

		/// <summary>
		/// LiveJournalConnector.fetch passes one second before the earliest still-undownloaded sync
		/// time, and repeats while items remain and the previous call marked some as downloaded.
		/// </summary>
		public static XmlRpcStruct geteventsSync(string username, string password, DateTime afterdate)
		{
			string challenge = "", auth_response = "";

			SetupTransaction(password, ref challenge, ref auth_response);

			XmlRpcStruct parameters = new XmlRpcStruct();
			parameters.Add("username", username);
			parameters.Add("auth_method", "challenge");
			parameters.Add("auth_challenge", challenge);
			parameters.Add("auth_response", auth_response);
			parameters.Add("ver", 1);
			parameters.Add("clientversion", _clientname);
			parameters.Add("selecttype", "syncitems");
			parameters.Add("lastsync", afterdate.ToString("yyyy-MM-dd HH:mm:ss"));

			return LiveJournalInterface.getevents(parameters);
		}

		/// <summary>
		/// Pages through the server's sync list: each pass sends as lastsync the latest time of all
		/// items gathered so far, starting from DateTime.MinValue on an empty collection, and loops
		/// while the reported total exceeds the count; for example total 250 with count 100
		/// triggers another pass from the newest of those 100 times.
		/// </summary>
		public static SyncItemCollection syncitems(string username, string password)
		{
			string mode = "syncitems";

			string challenge = "", auth_response = "";

			// syncItems keeps every item only to advance the cursor; syncItemsLogOnly keeps those
			// whose item name starts with the configured log prefix and is what the caller gets.
			SyncItemCollection syncItems = new SyncItemCollection();
			SyncItemCollection syncItemsLogOnly = new SyncItemCollection();

			int count= 0; // syncitemsresp["count"]
			int total= 1; // syncitemsresp["total"]

			do {
				SetupTransaction(password, ref challenge, ref auth_response);

				XmlRpcStruct parameters = new XmlRpcStruct();
				parameters.Add("mode", mode);
				parameters.Add("username", username);
				parameters.Add("auth_method", "challenge");
				parameters.Add("auth_challenge", challenge);
				parameters.Add("auth_response", auth_response);
				parameters.Add("ver", 1);
				parameters.Add("clientversion", _clientname);

				// Passing true counts every item regardless of download state.
				parameters.Add("lastsync", syncItems.mostRecentDateTime(true).ToString("yyyy-MM-dd HH:mm:ss"));

				SyncItemsResponse syncItemsResponse = LiveJournalInterface.syncitems(parameters);

				syncItems.InsertSyncItems(syncItemsResponse.syncitems);
				syncItemsLogOnly.InsertSyncItemsLogOnly(syncItemsResponse.syncitems);

				count= syncItemsResponse.count;
				total= syncItemsResponse.total;

			}
			while(total > count);

			return syncItemsLogOnly;
		}

		/// <summary>
		/// Returns the raw getdaycounts struct; getTotalEntries expects exactly one member whose
		/// value is an array of per-day structs with a count.
		/// </summary>
		public static XmlRpcStruct getdaycount(string username, string password)
		{
			string challenge = "", auth_response = "";

			SetupTransaction(password, ref challenge, ref auth_response);

			XmlRpcStruct parameters = new XmlRpcStruct();
			parameters.Add("username", username);
			parameters.Add("auth_method", "challenge");
			parameters.Add("auth_challenge", challenge);
			parameters.Add("auth_response", auth_response);
			parameters.Add("ver", 1);
			parameters.Add("clientversion", _clientname);

			return LiveJournalInterface.getdaycounts(parameters);
		}

		/// <summary>
		/// Posts one entry dated by publishDate to the minute; seconds are not sent.
		/// </summary>
		public static XmlRpcStruct postevent(string username, string password,
			string eventtext, string subject, DateTime publishDate, bool backDatedPosts)
		{
			string challenge = "", auth_response = "";

			SetupTransaction(password, ref challenge, ref auth_response);

			XmlRpcStruct parameters = new XmlRpcStruct();
			parameters.Add("username", username);
			parameters.Add("auth_method", "challenge");
			parameters.Add("auth_challenge", challenge);
			parameters.Add("auth_response", auth_response);
			parameters.Add("ver", 1);
			parameters.Add("clientversion", _clientname);
			parameters.Add("event", eventtext);
			parameters.Add("lineendings", "pc");
			// Subjects over 255 characters are cut to their first 255, so a 300-character title
			// loses its last 45.
			parameters.Add("subject", subject.Length > 255 ? subject.Substring(0, 255) : subject);
			parameters.Add("year", publishDate.Year);
			parameters.Add("mon", publishDate.Month);
			parameters.Add("day", publishDate.Day);
			parameters.Add("hour", publishDate.Hour);
			parameters.Add("min", publishDate.Minute);

			// back-dated posting is set here.
			if (backDatedPosts)
			{
				// The props struct is added only when back-dating is requested, so a false flag
				// sends no props member at all.
				XmlRpcStruct properties = new XmlRpcStruct();
				properties.Add("opt_backdated", backDatedPosts);
				parameters.Add("props", properties);
			}
			return LiveJournalInterface.postevent(parameters);
		}

		/// <summary>
		/// Replaces an existing item's text, subject and date by itemid, without props;
		/// LiveJournalConnector.deleteJournal calls it with empty text and subject and the current
		/// time.
		/// </summary>
		public static XmlRpcStruct editevent(string username, string password, string itemid,
			string eventtext, string subject, DateTime editDate)
		{
			string challenge = "", auth_response = "";

			SetupTransaction(password, ref challenge, ref auth_response);

			XmlRpcStruct parameters = new XmlRpcStruct();
			parameters.Add("username", username);
			parameters.Add("auth_method", "challenge");
			parameters.Add("auth_challenge", challenge);
			parameters.Add("auth_response", auth_response);
			parameters.Add("ver", 1);
			parameters.Add("clientversion", _clientname);
			parameters.Add("event", eventtext);
			parameters.Add("itemid", itemid);
			parameters.Add("lineendings", "pc");
			parameters.Add("subject", subject.Length > 255 ? subject.Substring(0, 255) : subject);
			parameters.Add("year", editDate.Year);
			parameters.Add("mon", editDate.Month);
			parameters.Add("day", editDate.Day);
			parameters.Add("hour", editDate.Hour);
			parameters.Add("min", editDate.Minute);

			return LiveJournalInterface.editevent(parameters);
		}

		/// <summary>
		/// Sums the count of every day returned by getdaycount; any network, cast or response-shape
		/// failure reaches the caller as an exception.
		/// </summary>
		public static int getTotalEntries(string username, string password)
		{
			int totalEntries= 0;

			try
			{
				totalEntries = 0;

				XmlRpcStruct dayCounts = getdaycount(username, password);

				// Sum the post counts of all days
				if (dayCounts.Count == 1)
				{
					IDictionaryEnumerator _enumerator = dayCounts.GetEnumerator ();
					_enumerator.MoveNext ();
					// If an IEnumerator is defining a collection of objects,
					// then you can query its Current field repeatedly
					// without advancing the position in the list. 
					// The Current field returns a reference to the 
					// same object until MoveNext is called.
					
					Array dayCountArray= (Array)_enumerator.Value;
					// Each element must be a Hashtable whose count is a boxed int, or the cast
					// throws.
					foreach(Hashtable result in dayCountArray)
					{
						totalEntries += (int)result["count"];
					}
				}
				else
				{
					// A struct with zero or several members is rejected rather than read.
					throw new Exception("LiveJournal's getdaycount returned a unexpected response (struc with count != 1)");
				}
			}
			catch(Exception e)
			{
				throw (e);
			}
			return totalEntries;
		}
	}
}
