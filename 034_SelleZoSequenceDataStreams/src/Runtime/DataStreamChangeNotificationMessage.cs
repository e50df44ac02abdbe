/*
 * Builds a serializable notification about a change to a data stream element. It records the
 * change action and, when an element is given, that element's "Id" from its property bag and its
 * assembly-qualified type name.
 */
using SelleZo.Sequence.Runtime;
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    [DataContract(Namespace = "http://workflow.example/sequence/2017/01/notifications")]
    public sealed class DataStreamChangeNotificationMessage : NotificationMessage
    {
        public DataStreamChangeNotificationMessage(DataStreamElement element, WorkflowElementChangeAction action)
        {
            ChangeAction = action;
            // With a null element, the message still carries the action, but the Id stays
            // Guid.Empty and the type name stays null.
            if (element != null)
            {
                DataStreamElementId = element.PropertyBag.Get<Guid>("Id");
                DataStreamElementType = element.GetType().AssemblyQualifiedName;
            }

            DataStreamElement = element;
        }

        /// <summary>
        /// This is kept only in-process and is not serialized, so serialized copies carry just the
        /// Id and type name.
        /// </summary>
        [IgnoreDataMember]
        internal DataStreamElement DataStreamElement { get; }

        [DataMember]
        public string DataStreamElementType { get; set; }

        [DataMember]
        public WorkflowElementChangeAction ChangeAction { get; set; }

        [DataMember]
        public Guid DataStreamElementId { get; set; }
    }
}
