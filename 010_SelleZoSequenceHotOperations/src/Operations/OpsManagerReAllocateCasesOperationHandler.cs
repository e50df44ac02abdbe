/*
 * Singleton handler that reallocates a batch of cases to one target on behalf of an operations
 * manager. Its only policy, exposed through Policies, is a UserInRoleOperationPolicy requiring the
 * "HotOpsOperationManager" role in the context's group. Execute gets the internal hot-operations
 * runtime from the context's provider and asks the data provider to reallocate the cases. It then
 * stores per-case results on the context, built by CreateCaseActionResults from the case ids and
 * the provider's result.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Xml.Serialization;
using SelleZo.Properties;
using SelleZo.Sequence;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Entities;
using SelleZo.Sequence.HotOperations;
using SelleZo.Sequence.HotOperations.Api;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.HotOperations.Properties;
using SelleZo.Sequence.HotOperations.Runtime;
using SelleZo.Sequence.HotOperations.Security;
using SelleZo.Sequence.HotOperations.Security.DataSource;
using SelleZo.Sequence.HotOperations.Tasks;
using SelleZo.Sequence.HotOperations.Utility;
using SelleZo.Sequence.Obs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.HotOperations.Diagnostics;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal sealed class OpsManagerReAllocateCasesOperationHandler : HotOperationSolutionOperationHandler<OpsManagerReAllocateCasesOperationContext>
    {
        /// <summary>
        /// Created once when the type initializes. The constructor is private, so every context
        /// built with this handler shares this instance and its policy list.
        /// </summary>
        private static readonly OpsManagerReAllocateCasesOperationHandler instance = new OpsManagerReAllocateCasesOperationHandler();

        private ReadOnlyCollection<IOperationPolicy> policies;

        private OpsManagerReAllocateCasesOperationHandler()
        {
            List<IOperationPolicy> list = new List<IOperationPolicy>();

            // Role name checked in the context's group before access is granted.
            list.Add(new UserInRoleOperationPolicy<OpsManagerReAllocateCasesOperationContext>("HotOpsOperationManager"));

            // Wrapped read-only so callers of Policies cannot add or remove policies.
            this.policies = list.AsReadOnly();
        }

        internal static OpsManagerReAllocateCasesOperationHandler Instance
        {
            get { return instance; }
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        protected override void Execute(OpsManagerReAllocateCasesOperationContext operationContext)
        {
            var runtime = operationContext.Provider.GetService(typeof(IHotOperationRuntimeInternal)) as IHotOperationRuntimeInternal;
            // AllocateTo is wrapped in a one-element array because the provider takes an array of
            // targets; AllocateTo 5 becomes { 5 }.
            var result = runtime.GetDataProvider().ReallocateCases(operationContext.Solution.Id, operationContext.Cases, new[] { operationContext.AllocateTo});

            // Results are assigned to the context, which is where callers read the outcome.
            operationContext.CaseActionsResults = CreateCaseActionResults(operationContext.Cases, result);
        }
    }
}
