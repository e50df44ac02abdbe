using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Activities.SharePoint
{
    /// <summary>
    /// One list a SharePoint listener listens to: the list (Url, and its site, web and list ids),
    /// the metadata reader service that registers the listener on it (WebServiceUrl), the event,
    /// whether it is enabled and synchronous, and the condition an event's item must meet.
    /// </summary>
    [Serializable]
    public sealed class SharePointConnection
    {
        public Guid Id { get; set; }

        public string Url { get; set; }

        public string WebServiceUrl { get; set; }

        public EventReceiverType EventType { get; set; }

        public bool Enabled { get; set; }

        public bool Synchronization { get; set; }

        public SqExpression Condition { get; set; }

        public Guid SourceGuid { get; set; }

        public Guid WebGuid { get; set; }

        public Guid SiteGuid { get; set; }
    }
}
