using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace SelleZo.Sequence.Activities.SharePoint
{
    /// <summary>
    /// Client of the metadata reader web service installed on a SharePoint server (SOAP, at Url):
    /// finds a list's site, web and list ids from its address, reads the list's schema, and
    /// registers or removes the event receiver that reports a list's events to a listener
    /// connection.
    /// </summary>
    [WebServiceBinding(Name = "SharePointMetadataReaderSoap", Namespace = SharePointMetadataReaderClient.ServiceNamespace)]
    public class SharePointMetadataReaderClient : SoapHttpClientProtocol
    {
        internal const string ServiceNamespace = "http://tempuri.org/";

        [SoapDocumentMethod(ServiceNamespace + "GetElementGuids", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public SharePointElementGuids GetElementGuids(string url)
        {
            return (SharePointElementGuids)Invoke("GetElementGuids", new object[] { url })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "GetSchema", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public string GetSchema(Guid sourceGuid, Guid webGuid, Guid siteGuid)
        {
            return (string)Invoke("GetSchema", new object[] { sourceGuid, webGuid, siteGuid })[0];
        }

        [SoapDocumentMethod(ServiceNamespace + "ActivateListEventReceiver", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public void ActivateListEventReceiver(string listUrl, int eventType, Guid connectionId)
        {
            Invoke("ActivateListEventReceiver", new object[] { listUrl, eventType, connectionId });
        }

        [SoapDocumentMethod(ServiceNamespace + "DeactivateListEventReceiver", RequestNamespace = ServiceNamespace, ResponseNamespace = ServiceNamespace)]
        public void DeactivateListEventReceiver(string listUrl, Guid connectionId)
        {
            Invoke("DeactivateListEventReceiver", new object[] { listUrl, connectionId });
        }
    }

    /// <summary>
    /// The ids of a list found from its address (all empty when none was found; Msg then says why).
    /// </summary>
    [Serializable]
    public class SharePointElementGuids
    {
        public Guid SourceGuid { get; set; }

        public Guid WebGuid { get; set; }

        public Guid SiteGuid { get; set; }

        public string Msg { get; set; }
    }
}
