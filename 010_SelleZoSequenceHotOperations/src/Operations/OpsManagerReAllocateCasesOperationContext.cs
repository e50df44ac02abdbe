/*
 * Carries the inputs of an operations-manager case reallocation: the solution, the case ids and a
 * single target. It is bound to OpsManagerReAllocateCasesOperationHandler.Instance through the
 * base constructor. The ops-manager group id is exposed only through the explicit
 * IGroupOperation.GroupId. That property is what UserInRoleOperationPolicy reads to check the
 * caller's role in that group.
 */
using System.Collections.Generic;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.Properties;
using SelleZo.Sequence.HotOperations.Runtime;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal sealed class OpsManagerReAllocateCasesOperationContext : HotOperationSolutionOperationContext, IGroupOperation
    {
        private readonly int opsManagerGroupId;

        /// <summary>
        /// Delegates to the five-argument constructor with allocateAll set to false.
        /// </summary>
        internal OpsManagerReAllocateCasesOperationContext(HotOperationSolution solution, int opsManagerGroupId, IEnumerable<long> cases, int allocateTo)
            : this(solution, opsManagerGroupId, cases, allocateTo, false)
        {
        }

        internal OpsManagerReAllocateCasesOperationContext(HotOperationSolution solution, int opsManagerGroupId, IEnumerable<long> cases, int allocateTo, bool allocateAll) : 
            base(OpsManagerReAllocateCasesOperationHandler.Instance, solution)
        {
            // The sequence reference is stored as given, so a lazily built sequence is only
            // evaluated when the handler reads it.
            Cases = cases;
            AllocateTo = allocateTo;
            this.opsManagerGroupId = opsManagerGroupId;
        }

        internal IEnumerable<long> Cases { get; private set; }

        /// <summary>
        /// Single target that the handler wraps in a one-element array for the data provider.
        /// </summary>
        internal int AllocateTo { get; private set; }

        /// <summary>
        /// Explicit implementation, visible only through the interface, which is how group-based
        /// policies find the group to check.
        /// </summary>
        int IGroupOperation.GroupId
        {
            get { return opsManagerGroupId; }
        }
    }
}
