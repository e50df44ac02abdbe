/*
 * Defines an abstract message routing target whose equality depends only on its concrete runtime
 * type; subclasses supply a display name and expand into recipients through CreateRecipients.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Messaging
{
    /// <summary>
    /// Represents a recipient to where a <see cref="Message"/> can be routed to.
    /// </summary>
    [System.Serializable]
    [DataContract]
    public abstract class Recipient : WorkflowElement, System.IEquatable<Recipient>
    {
        protected Recipient()
        {
            // Each instance gets a fresh Guid, stored under the "Id" key, when it is constructed.
            Set("Id", System.Guid.NewGuid());
        }

        public System.Guid Id
        {
            get { return Get<System.Guid>("Id"); }
        }

        public virtual string Name
        {
	        get { return Get<string>("Name"); }
	        set { Set("Name", value); }
        }

        public abstract string RecipientTypeDisplayName { get; }

        public abstract IEnumerable<RecipientCreationResult> CreateRecipients(
            WorkflowInstance workflowInstance,
            ActivityInstance activityInstance,
            IWorkflowEngine engine);

        public override int GetHashCode()
        {
            // Hashes the runtime type alone, consistent with Equals, so all instances of one
            // subclass share a hash.
            return GetType().GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return obj is Recipient && Equals((Recipient)obj);
        }

        public virtual bool Equals(Recipient other)
        {
            // Id and Name are ignored, so two distinct instances of the same subclass compare
            // equal unless a subclass overrides this.
            return other != null && GetType() == other.GetType();
        }

        public static bool operator ==(Recipient recipient1, Recipient recipient2)
        {
            // The casts to object keep these null checks from calling this operator again and
            // recursing.
            if ((object)recipient1 == null && (object)recipient2 == null)
            {
                return true;
            }
            if ((object)recipient1 == null || (object)recipient2 == null)
            {
                return false;
            }
            return recipient1.Equals(recipient2);
        }

        public static bool operator !=(Recipient recipient1, Recipient recipient2)
        {
            return !(recipient1 == recipient2);
        }
	}
}
