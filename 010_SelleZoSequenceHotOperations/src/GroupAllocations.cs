/*
 * A list of groups that remembers whether it has ever held an element.
 */
using SelleZo.Sequence.Obs;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.HotOperations
{
    public sealed class GroupAllocations : List<Group>
    {
        private bool isAllocationSet;

        internal bool HasAllocations
        {
            get
            {
                // Only true is cached: after the list once had items, HasAllocations stays true
                // even if they are removed, while false is rechecked on each call.
                if (!this.isAllocationSet)
                {
                    this.isAllocationSet = this.Any();
                }

                return this.isAllocationSet;
            }
        }
    }
}
