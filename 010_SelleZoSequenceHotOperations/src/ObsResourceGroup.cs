/*
 * A resource group identified by a stored GroupId; allocating it asks the allocation context to
 * allocate that single obs group by id.
 */
using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.HotOperations
{
    [Serializable]
    public sealed class ObsResourceGroup : ResourceGroup
    {
        public ObsResourceGroup()
        {
        }

        public override int Id => this.GroupId;

        public int GroupId
        {
            get
            {
                return this.Get<int>("GroupId");
            }
            set
            {
                this.Set<int>("GroupId", value);
            }
        }

        protected override void Allocate(IAllocationContext context)
        {
            // The array holds only this group's id, so each group allocates just itself.
            context.AllocateObsGroupsById(new int[] { Id });
        }
    }
}
