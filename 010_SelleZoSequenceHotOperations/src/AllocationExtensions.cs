/*
 * Resolves each group id through the context's IObsService and appends the groups it finds to the
 * context's allocations, skipping ids for which the service returns null.
 */
using SelleZo.Sequence.Runtime;
using System.Linq;
namespace SelleZo.Sequence.HotOperations
{
    internal static class AllocationExtensions
    {
        internal static void AllocateObsGroupsById(this IAllocationContext context, System.Collections.Generic.IEnumerable<int> groupsIds)
        {
            var obsService = context.GetService(typeof(IObsService)) as IObsService;
            // When the context offers no IObsService, nothing is allocated and no error is raised.
            if (obsService != null)
            {
                context.Allocations.AddRange(
                    groupsIds.Select(i => obsService.GetGroupById(i)).Where(i => i != null));
            }
        }
    }
}
