/*
 * Declares a typed XML-RPC client for the MetaWeblog and Blogger post APIs. Each method packs its
 * arguments in order into an object array and passes them to Invoke. Invoke sends the remote call
 * named by the method's attribute and returns the decoded result, cast to the declared type. No
 * endpoint is set here, so a subclass attribute or the Url property must supply one.
 */
using CookComputing.XmlRpc;

namespace blog2blog.api.metaweblog
{
	/// <summary>
	/// Subclasses inherit every call and can fix the endpoint with an XmlRpcUrl attribute.
	/// </summary>
	internal class MetaWeblog : CookComputing.XmlRpc.XmlRpcClientProtocol {
		
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("metaWeblog.getRecentPosts")]
        public Post[] getRecentPosts(string blogid, string username, string password, int numberOfPosts)
			{
			// The name given to Invoke must match this C# method's name, since the library finds
			// the method by it and reads the remote name from its attribute; argument order must
			// match the remote signature.
			return ((Post[])(this.Invoke("getRecentPosts", new object[] {
																											 blogid,
																											 username,
																											 password,
																											 numberOfPosts})));
		}
		
		/// <summary>
		/// Returns the new post's id as a string; publish chooses whether the post goes live at
		/// once.
		/// </summary>
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("metaWeblog.newPost")]
        public string newPost(string blogid, string username, string password, Post content, bool publish)
			{
			return ((string)(this.Invoke("newPost", new object[] {
																											 blogid,
																											 username,
																											 password,
																											 content,publish})));
		}
		
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("metaWeblog.editPost")]
        public bool editPost(string postid, string username, string password, Post content, bool publish)
			{
			return ((bool)(this.Invoke("editPost", new object[] {
																											 postid,
																											 username,
																											 password,
																											 content,
																											 publish})));
		}
		
		/// <summary>
		/// The blogger.* calls take an application key first, unlike the metaWeblog.* calls.
		/// </summary>
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("blogger.deletePost")]
        public bool deletePost(string appKey, string postid, string username, string password, bool publish)
			{
			return ((bool)(this.Invoke("deletePost", new object[] {
																								  appKey,
																								  postid,
																								  username,
																								  password,
																								  publish})));
		}
		
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("blogger.getUsersBlogs")]
        public UserBlog[] getUsersBlogs(string appKey, string username, string password) {
			return ((UserBlog[])(this.Invoke("getUsersBlogs", new object[] {
																											appKey,
																											username,
																											password})));
		}
		
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("blogger.getUserInfo")]
        public UserInfo getUserInfo(string appKey, string username, string password) {
			return ((UserInfo)(this.Invoke("getUserInfo", new object[] {
																									appKey,
																									username,
																									password})));
		}
		
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("metaWeblog.getPost")]
        public Post getPost(string postid, string username, string password) {
			return ((Post)(this.Invoke("getPost", new object[] {
																										  postid,
																										  username,
																										  password})));
		}
		
		[CookComputing.XmlRpc.XmlRpcMethodAttribute("metaWeblog.getCategories")]
        public Category[] getCategories(string blogid, string username, string password) {
			return ((Category[])(this.Invoke("getCategories", new object[] {
																												 blogid,
																												 username,
																												 password})));
		}
	}

}
