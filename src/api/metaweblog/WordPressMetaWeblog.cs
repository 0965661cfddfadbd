/*
 * Defines the XML-RPC struct shapes exchanged with a MetaWeblog endpoint, and a client bound to a
 * WordPress blog's address.
 */
using System;
using CookComputing.XmlRpc;

namespace blog2blog.api.metaweblog
{
	/// <summary>
	/// Ignore lets a reply leave out any of these members; missing ones keep their default value
	/// and the mapping does not fail.
	/// </summary>
	[XmlRpcMissingMapping(MappingAction.Ignore)]
	public struct UserBlog {
        public String url;
        public String blogid;
        public String blogName;
    }

	[XmlRpcMissingMapping(MappingAction.Ignore)]
	public struct Category {
		public string description;
		public string title;
	}

	[XmlRpcMissingMapping(MappingAction.Ignore)]
	public struct UserInfo {
		public string url;
		public string blogid;
		public string blogName;
		public string firstname;
		public string lastname;
		public string email;
		public string nickname;
	}

	[XmlRpcMissingMapping(MappingAction.Ignore)]
	public struct Post {
		public DateTime dateCreated;
		public string description;
		public string title;
		public string postid;
		public string[] categories;
	}

	// The MetaWeblog client for a WordPress blog's xmlrpc.php
	internal class WordPressMetaWeblog : MetaWeblog
	{
		/// <summary>
		/// Points the inherited Url at the blog's endpoint, so calls go to that address.
		/// </summary>
		public WordPressMetaWeblog(string url)
		{
			this.Url = url;
		}
	}
}
