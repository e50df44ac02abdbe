/*
 * A notification about a change to a workflow element. The constructor records the element's Id
 * from its property bag, its assembly-qualified type name and the change action. The element
 * object itself is not a data member, so only the id, the type name and the action are serialized.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Runtime
{
	/// <summary>
	/// Represents a notification message for a workflow element change.
	/// </summary>
	[DataContract(Namespace = "http://vendor.example/sequence/2008/03/notifications")]
	public sealed class WorkflowChangeNotificationMessage : NotificationMessage
	{
		internal WorkflowChangeNotificationMessage()
		{
		}

		internal WorkflowChangeNotificationMessage(WorkflowElement workflowElement, WorkflowElementChangeAction changeAction)
		{
			this.WorkflowElement = workflowElement;
			// Reads the Id entry from the property bag as a Guid.
			this.WorkflowElementId = workflowElement.PropertyBag.Get<Guid>("Id");
			this.WorkflowElementType = workflowElement.GetType().AssemblyQualifiedName;
			this.ChangeAction = changeAction;
		}

		/// <summary>
		/// Not a data member, so a deserialized message carries no element object, only its id and
		/// type name.
		/// </summary>
		internal WorkflowElement WorkflowElement
		{
			get;
			set;
		}

		[DataMember]
		public string WorkflowElementType
		{
			get;
			set;
		}

		[DataMember]
		public Guid WorkflowElementId
		{
			get;
			set;
		}

		[DataMember]
		public WorkflowElementChangeAction ChangeAction
		{
			get;
			set;
		}

	}
}
