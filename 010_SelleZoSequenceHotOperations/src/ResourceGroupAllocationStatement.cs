/*
 * An allocation statement that traces the call and then allocates each resource group in its
 * Groups collection in turn; it passes the whole collection to allocation visitors.
 */
using System;
using SelleZo.Sequence.HotOperations.Diagnostics;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class ResourceGroupAllocationStatement : AllocationStatement
    {
        public ResourceGroupAllocationStatement()
        {
        }

        public ResourceGroupCollection Groups
        {
            get
            {
                return this.GetOrCreate<ResourceGroupCollection>("Groups");
            }
        }

        internal override void Evaluate(IAllocationContext ctx)
        {
            DiagnosticUtility.TraceResourceGroupAllocationStatementEvaluate(ctx, this.Groups);

            // Groups are allocated in collection order, and an empty collection allocates nothing
            // after the trace.
            foreach (ResourceGroup resourceGroup in this.Groups)
            {
                resourceGroup.AllocateInternal(ctx);
            }
        }

        internal override void Accept(AllocationStatementVisitor visitor)
        {
            // The visitor receives the whole collection in a single call, not one call per group.
            visitor.VisitResourceGroups(this.Groups);
        }
    }
}
