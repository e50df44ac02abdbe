/*
 * A typed, serializable collection of sub-workflow arguments, tied by name to its owning
 * SubWorkflowActivity.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Activities
{
    [Serializable]
    public sealed class SubWorkflowActivityArgumentCollection : WorkflowElementCollection<SubWorkflowActivityArgument>
    {
        #region Constructors

        public SubWorkflowActivityArgumentCollection(string qualifiedName, SubWorkflowActivity owner) :
            base(qualifiedName, owner)
        {
        }

        #endregion // Constructors
        #region Methods

        /// <summary>
        /// Deserialization constructor: the runtime serializer calls it, and it passes the stored
        /// state straight to the base collection.
        /// </summary>
        private SubWorkflowActivityArgumentCollection(SerializationInfo info, StreamingContext context) :
            base(info, context)
        {
        }

        #endregion // Methods
    }
}
