/*
 * Applies one set of instance-variable values to many workflow cases as a single group operation.
 * The context carries the case ids and the property map, and the singleton handler lets only
 * operation-manager callers run it. The handler then updates each case through its workflow
 * executor and stores one success or fault result per case on the context.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal sealed class OpsManagerUpdateCasesOperationContext :
        HotOperationSolutionOperationContext, IGroupOperation
    {
        /// <summary>
        /// Held as passed in. Execute enumerates the ids once, in their given order.
        /// </summary>
        private IEnumerable<long> caseIds;
        private Dictionary<string, object> properties;

        internal OpsManagerUpdateCasesOperationContext(HotOperationSolution solution, IEnumerable<long> caseIds, Dictionary<string, object> properties):
            base(OpsManagerUpdateCasesOperationHandler.Instance, solution)
        {
            this.caseIds = caseIds;
            this.properties = properties;
        }

        internal IEnumerable<long> CaseIds { get { return this.caseIds; } }

        internal Dictionary<string, object> Properties { get { return this.properties; } }

        /// <summary>
        /// Every instance of this operation reports the solution's root resource group, whichever
        /// cases it lists.
        /// </summary>
        int IGroupOperation.GroupId
        {
            get
            {
                return this.Solution.RootResourceGroup.Id;
            }
        }
    }

    internal sealed class OpsManagerUpdateCasesOperationHandler :
        HotOperationSolutionOperationHandler<OpsManagerUpdateCasesOperationContext>
    {
        /// <summary>
        /// The constructor is private, so contexts obtain the handler only through Instance.
        /// </summary>
        private static readonly OpsManagerUpdateCasesOperationHandler instance = new OpsManagerUpdateCasesOperationHandler();
        private ReadOnlyCollection<IOperationPolicy> policies;

        private OpsManagerUpdateCasesOperationHandler()
        {
            // Built once and exposed read-only, so callers of Policies cannot add to or remove the
            // role check.
            List<IOperationPolicy> policies = new List<IOperationPolicy>();
            policies.Add(new UserInRoleOperationPolicy<OpsManagerUpdateCasesOperationContext>(HotOperationRoles.OperationManager));
            this.policies = policies.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        internal static OpsManagerUpdateCasesOperationHandler Instance
        {
            get { return instance; }
        }
        protected override void Execute(OpsManagerUpdateCasesOperationContext operationContext)
        {
            IEnumerable<long> caseIds = operationContext.CaseIds;
            Dictionary<string, object> properties = operationContext.Properties;

            // If either input is null, nothing runs and CaseActionsResults is left unset rather
            // than set to an empty list.
            if (caseIds != null && properties != null)
            {
                // Each enumerated id gets exactly one entry, in order. A duplicate id is therefore
                // updated twice and appears twice.
                List<CaseActionResult> results = new List<CaseActionResult>();

                foreach (long caseId in caseIds)
                {
                    try
                    {
                        // An exception from either the lookup or the update is caught below, so
                        // one failing id does not stop the later ones.
                        WorkflowExecutor executor = WorkflowExecutor.GetExecutor(caseId);
                        executor.UpdateInstanceVariables(properties, true);

                        results.Add(
                        new CaseActionResult()
                        {
                            CaseId = caseId,
                            Status = "Success",
                            Failed = false
                        }
                    );
                    }
                    catch
                    {
                        // Record this case as Faulted and carry on with the remaining cases.
                        results.Add(
                        new CaseActionResult()
                        {
                            CaseId = caseId,
                            Status = "Faulted",
                            Failed = true
                        }
                    );
                        continue;
                    }
                }

                // Reached after every case has been attempted, whether it succeeded or faulted.
                operationContext.CaseActionsResults = results;
            }
        }
    }
}
