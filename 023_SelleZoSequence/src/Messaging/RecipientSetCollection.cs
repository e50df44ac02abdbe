/*
 * Collection of recipient sets owned by a Message. HasQueue reports whether any set's behavior
 * type is a queueing task behavior.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Messaging {
	[Serializable]
	[DataContract]
	public sealed class RecipientSetCollection : WorkflowElementCollection<RecipientSet> {
		#region Constructors

		public RecipientSetCollection(string qualifiedName, Message owner)
			: base(qualifiedName, owner) {
		}

		#endregion


		#region ISerializable Members

		private RecipientSetCollection(SerializationInfo info, StreamingContext context)
			: base(info, context) {
		}

		#endregion
        #region Helper Properties

        /// <summary>
        /// Gets a value indicating whether this has queue.
        /// </summary>
        /// <value><c>true</c> if this has queue; otherwise, <c>false</c>.</value>
        public bool HasQueue
        {
            get
            {
                // For each set, this looks up its behavior type through the owner's context
                // provider, loads that type by name and creates a fresh instance. It returns true
                // on the first instance that is an ITaskBehavior with IsQueue set. An empty
                // collection gives false.
                return this.FirstOrDefault(rs => {
                    var taskBehavior = Activator.CreateInstance(Type.GetType(MessageBehaviorType.GetMessageBehaviorType(Owner.Context.Provider, rs.MessageBehaviorType).Type)) as ITaskBehavior;
                    return taskBehavior != null && taskBehavior.IsQueue;
                }) != null;
            }
        }

        #endregion
	}
}
