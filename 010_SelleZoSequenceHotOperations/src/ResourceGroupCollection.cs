/*
 * A serializable collection of ResourceGroup elements, owned either by a HotOperationSolution or
 * by a ResourceGroupAllocationStatement through one constructor for each owner.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class ResourceGroupCollection : WorkflowElementCollection<ResourceGroup>
    {
        internal ResourceGroupCollection(String qualifiedName, HotOperationSolution owner) : base(qualifiedName, owner)
        {
        }

        internal ResourceGroupCollection(String qualifiedName, ResourceGroupAllocationStatement owner) : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Private deserialization constructor that restores the collection through the base class.
        /// </summary>
        private ResourceGroupCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
