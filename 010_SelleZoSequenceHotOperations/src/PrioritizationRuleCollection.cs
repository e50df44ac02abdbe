/*
 * A serializable collection of PrioritizationRule elements, owned by a PrioritizationRuleSet.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class PrioritizationRuleCollection : WorkflowElementCollection<PrioritizationRule>
    {
        internal PrioritizationRuleCollection(String qualifiedName, PrioritizationRuleSet owner) : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Deserialization constructor that restores the collection through the base class.
        /// </summary>
        PrioritizationRuleCollection(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }

}
