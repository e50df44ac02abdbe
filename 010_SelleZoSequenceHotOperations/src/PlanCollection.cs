/*
 * A serializable collection of Plan elements, owned by a HotOperationSolution.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class PlanCollection : WorkflowElementCollection<Plan>
    {
        internal PlanCollection(String qualifiedName, HotOperationSolution owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Deserialization constructor that rebuilds the collection from serialized state through
        /// the base class.
        /// </summary>
        PlanCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
