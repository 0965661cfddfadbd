/*
 * Declares an XML-RPC.NET proxy interface for LiveJournal: each method's attribute names the
 * remote call it invokes at the endpoint set on the interface, and most calls pass and return
 * untyped structs.
 */
using CookComputing.XmlRpc;


namespace blog2blog {
    [XmlRpcUrl("http://www.livejournal.com/interface/xmlrpc")]
    public interface ILiveJournal {
        [XmlRpcMethod("LJ.XMLRPC.getchallenge")]
        XmlRpcStruct getchallenge();

        [XmlRpcMethod("LJ.XMLRPC.login")]
        XmlRpcStruct login(XmlRpcStruct login);

        [XmlRpcMethod("LJ.XMLRPC.getevents")]
        XmlRpcStruct getevents(XmlRpcStruct getevents);

        /// <summary>
        /// Only syncitems maps its reply onto a typed SyncItemsResponse.
        /// </summary>
        [XmlRpcMethod("LJ.XMLRPC.syncitems")]
        SyncItemsResponse syncitems(XmlRpcStruct syncitems);

        [XmlRpcMethod("LJ.XMLRPC.getdaycounts")]
        XmlRpcStruct getdaycounts(XmlRpcStruct getdaycounts);

        [XmlRpcMethod("LJ.XMLRPC.postevent")]
        XmlRpcStruct postevent(XmlRpcStruct postevent);

        [XmlRpcMethod("LJ.XMLRPC.editevent")]
        XmlRpcStruct editevent(XmlRpcStruct editevent);
    }
}
