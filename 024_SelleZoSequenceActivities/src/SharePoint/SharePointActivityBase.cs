using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Activities.SharePoint
{
    /// <summary>
    /// A listener of SharePoint lists: the lists it listens to (Connections, all of one schema) and
    /// that schema (SourceSchema: the list's field definitions as XML, one child element with a
    /// name attribute a field), whose fields the activity's data carries.
    /// </summary>
    [Serializable]
    public abstract class SharePointActivityBase : ListenerActivity
    {
        [Browsable(false)]
        public string SourceSchema
        {
            get { return Get<string>("SourceSchema"); }
            set { Set("SourceSchema", value); }
        }

        [Browsable(false)]
        public SharePointConnectionCollection Connections
        {
            get
            {
                var connections = GetOrCreate<SharePointConnectionCollection>("Connections");
                connections.Changed = () => Set("Connections", connections);
                return connections;
            }
        }

        /// <summary>
        /// A new connection, enabled, with its own id; the caller adds it to Connections.
        /// </summary>
        public SharePointConnection CreateConnection()
        {
            return new SharePointConnection { Id = Guid.NewGuid(), Enabled = true };
        }
    }
}
