/*
 * Abstract base for resource groups, each exposing an integer id and allocating itself through a
 * protected Allocate hook.
 */
using System;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public abstract class ResourceGroup : WorkflowElement
    {
        public abstract int Id { get; }

        protected abstract void Allocate(IAllocationContext context);

        protected ResourceGroup()
        {
        }

        /// <summary>
        /// Internal entry point that lets other code in the assembly trigger the protected
        /// Allocate.
        /// </summary>
        internal void AllocateInternal(IAllocationContext context)
        {
            this.Allocate(context);
        }
    }
}
