using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Represents a notification about a change in the data model workspace.
    /// </summary>
    [System.Runtime.Serialization.DataContract(Namespace = "http://sequence.example/2008/03/notifications")]
    internal sealed class EntityModelWorkspaceNotificationMessage : NotificationMessage
    {
        /// <summary>
        /// Lower bound for ChangeTime. The two-argument constructor uses it when the caller gives
        /// no time.
        /// </summary>
        static readonly DateTime MinChangeTime = new DateTime(1970, 1, 1, 0, 0, 0);

        /// <summary>
        /// A parameterless constructor for the serializer. DataContract deserialization does not
        /// call constructors, so ChangeTime can still read as MinChangeTime afterwards.
        /// </summary>
        private EntityModelWorkspaceNotificationMessage()
        {
        }

        public EntityModelWorkspaceNotificationMessage(EntityNamespace ns, EntityModelWorkspaceChangeAction changeAction)
            : this(ns, changeAction, MinChangeTime)
        {
        }

        public EntityModelWorkspaceNotificationMessage(EntityNamespace ns, EntityModelWorkspaceChangeAction changeAction, DateTime changeTime)
        {
            this.ns = ns;
            this.changeAction = changeAction;
            this.changeTime = changeTime;
        }

        /// <summary>
        /// This overload leaves changeTime at default(DateTime). The ChangeTime getter raises that
        /// to MinChangeTime on first read.
        /// </summary>
        public EntityModelWorkspaceNotificationMessage(EntityNamespace ns, string localName, EntityModelWorkspaceChangeAction changeAction)
        {
            this.ns = ns;
            this.localName = localName;
            this.changeAction = changeAction;
        }

        EntityNamespace ns;
        EntityModelWorkspaceChangeAction changeAction;
        DateTime changeTime;
        string localName;

        /// <summary>
        /// Gets or sets the entity namespace.
        /// </summary>
        /// <value>The entity namespace.</value>
        [System.Runtime.Serialization.DataMember]
        public EntityNamespace Namespace
        {
            get { return ns; }
            set { ns = value; }
        }

        /// <summary>
        /// Gets or sets the change action.
        /// </summary>
        /// <value>The change action.</value>
        [System.Runtime.Serialization.DataMember]
        public EntityModelWorkspaceChangeAction ChangeAction
        {
            get { return changeAction; }
            set { changeAction = value; }
        }

        /// <summary>
        /// Gets or sets the change time.
        /// </summary>
        /// <value>The change time.</value>
        [System.Runtime.Serialization.DataMember]
        public DateTime ChangeTime
        {
            get
            {
                // Any earlier time, including default(DateTime), is clamped on read and written
                // back into the field. After that the serialized and later values stay at
                // MinChangeTime, and the setter itself never clamps.
                if (changeTime < MinChangeTime)
                {
                    changeTime = MinChangeTime;
                }
                return changeTime;
            }
            set { changeTime = value; }
        }

        /// <summary>
        /// Gets or sets the name of the local workspace entity.
        /// </summary>
        /// <value>The name of the entity.</value>
        [System.Runtime.Serialization.DataMember]
        public string LocalName
        {
            get { return localName; }
            set { localName = value; }
        }
    }
}
