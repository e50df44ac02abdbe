/*
 * Holds the quick search fields of a quick search definition, passing a qualified name and owner,
 * or serialization data, straight to the base collection.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents a collection of WorkflowQuickSearchField objects.
    /// </summary>
    [Serializable]
    [Obsolete("Quick Search feature will be removed in future versions, avoid using WorkflowQuickSearchFieldCollection class.")]
    public sealed class WorkflowQuickSearchFieldCollection : WorkflowElementCollection<WorkflowQuickSearchField>
    {
        public WorkflowQuickSearchFieldCollection(string qualifiedName, WorkflowQuickSearchDefinition owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Used during deserialization.
        /// </summary>
        internal WorkflowQuickSearchFieldCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
