/*
 * Holds the login name, password, journal address and optional blog name that connectors use to
 * reach a remote journal, exposed as plain read/write properties.
 */
using System;

namespace blog2blog
{
	// Wrapper object for Username, Password and the journal URL.
	public class User
	{
		private string user;
		private string pass;
		private Uri url;
		private string blogNameString;
		public User()
		{
		}
		/// <summary>
		/// Copies the URL, name and password but not the blog name, which stays null.
		/// </summary>
		public User(User otherUser)
		{
			this.journalurl = otherUser.journalurl;
			this.username = otherUser.username;
			this.password = otherUser.password;
		}
		public User(string username, string password, string journalurl)
		{
			this.user = username;
			this.pass = password;
			// Parsing with new Uri throws on a string that is not a valid absolute URI.
			this.url = new Uri(journalurl);
		}
		public User(string username, string password, Uri journalurl)
		{
			this.user = username;
			this.pass = password;
			this.url = journalurl;
		}
		public User(string username, string password, Uri journalurl, string blogName)
		{
			this.user = username;
			this.pass = password;
			this.url = journalurl;
			this.blogNameString = blogName;
		}

		public string username
		{
			get { return user; }
			set { user = value; }
		}
		public string password
		{
			get { return pass; }
			set { pass = value; }
		}
		public Uri journalurl
		{
			get { return url; }
			set { url = value; }
		}
		public string blogName
		{
			get { return blogNameString; }
			set { blogNameString = value; }
		}
	}
}
