/*
 * A serializable data holder for one listener connection as edited in the connection dialog.
 * Instances are written with BinaryFormatter into Base64 strings that travel through the hidden
 * field and the grid rows. The details page maps these properties one-to-one onto
 * SharePointConnection on save and back again on load.
 */
using SelleZo.Sequence.Activities.SharePoint;
using SelleZo.Sequence.Expressions;
using System;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener
{
    /// <summary>
    /// Required because the whole object graph, including the SqExpression condition, goes through
    /// BinaryFormatter; every field type must be serializable as well.
    /// </summary>
    [Serializable]
    public class SharePointListenerConnectionOptions
    {
        private string sourceSchema;
        private string webServiceLocation;
        private string listLocation;
        private EventReceiverType eventType;
        private Boolean enabled;
        private Boolean synchronization;
        private SqExpression condition;
        private Guid webGuid;
        private Guid sourceGuid;
        private Guid siteGuid;
        private Guid id;

        public string SourceSchema
        {
            get { return this.sourceSchema; }
            set { this.sourceSchema = value; }
        }

        public string WebServiceLocation
        {
            get { return this.webServiceLocation; }
            set { this.webServiceLocation = value; }
        }

        public string ListLocation
        {
            get { return this.listLocation; }
            set { this.listLocation = value; }
        }

        public EventReceiverType EventType
        {
            get { return this.eventType; }
            set { this.eventType = value; }
        }

        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        public bool Synchronization
        {
            get { return this.synchronization; }
            set { this.synchronization = value; }
        }

        /// <summary>
        /// The details page treats a condition whose ToString is empty as no condition and stores
        /// null.
        /// </summary>
        public SqExpression Condition
        {
            get { return this.condition; }
            set { this.condition = value; }
        }

        /// <summary>
        /// Web, Source and Site map to the connection's WebGuid, SourceGuid and SiteGuid
        /// respectively.
        /// </summary>
        public Guid Web
        {
            get { return this.webGuid; }
            set { this.webGuid = value; }
        }

        public Guid Source
        {
            get { return this.sourceGuid; }
            set { this.sourceGuid = value; }
        }

        public Guid Site
        {
            get { return this.siteGuid; }
            set { this.siteGuid = value; }
        }

        /// <summary>
        /// Guid.Empty marks a connection not yet in the table. The details page then assigns the
        /// row's Guid here, and any other value selects the row to update.
        /// </summary>
        public Guid Id
        {
            get { return this.id; }
            set { this.id = value; }
        }
    }
}
