/*
 * Reuses every MetaWeblog call against one fixed endpoint set by its attribute.
 */
using CookComputing.XmlRpc;
using blog2blog.api.metaweblog;

namespace blog2blog.api.spaces
{
	[CookComputing.XmlRpc.XmlRpcUrlAttribute("https://storage.msn.com/storageservice/MetaWeblog.rpc")]
	internal class MsnSpacesMetaWeblog : MetaWeblog
	{
	}
}
