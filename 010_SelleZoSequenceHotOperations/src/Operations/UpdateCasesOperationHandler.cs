/*
 * Singleton handler that writes one set of variable values into the workflow instance of each
 * listed case and reports one result per case. Access is decided by its only policy,
 * UpdateCasesPolicy. Execute updates the cases one at a time and catches any exception per case,
 * so one failure does not stop the rest. The collected list replaces the context's
 * CaseActionsResults only when both case ids and properties are non-null.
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
    internal sealed class UpdateCasesOperationHandler : HotOperationSolutionOperationHandler<UpdateCasesOperationContext>
    {
        /// <summary>
        /// Created once; every UpdateCasesOperationContext is bound to this instance.
        /// </summary>
        internal static UpdateCasesOperationHandler Instance { get; } = new UpdateCasesOperationHandler();

        ReadOnlyCollection<IOperationPolicy> policies;

        private UpdateCasesOperationHandler()
        {
            // UpdateCasesPolicy is the only policy, so it alone decides access for this handler.
            var list = new List<IOperationPolicy>() 
            {
                new UpdateCasesPolicy<UpdateCasesOperationContext>()
            };

            this.policies = list.AsReadOnly();
        }

        public override ReadOnlyCollection<IOperationPolicy> Policies
        {
            get { return this.policies; }
        }

        protected override void Execute(UpdateCasesOperationContext operationContext)
        {
            var caseIds = operationContext.CaseIds; 
            var properties = operationContext.Properties;

            // If either input is null nothing runs, and CaseActionsResults keeps whatever value it
            // had.
            if (caseIds != null && properties != null)
            {
                // One entry per id in caseIds order, so duplicate ids are updated and reported
                // once each.
                List<CaseActionResult> values = new List<CaseActionResult>();
                foreach (var i in caseIds)
                {
                    try
                    {
                        // The executor is looked up per case id, and the same properties
                        // dictionary is applied to every case.
                        WorkflowExecutor.GetExecutor(i).UpdateInstanceVariables(properties, true);
                        values.Add(new CaseActionResult()
                        {
                            CaseId = i,
                            Status = "Success",
                            Failed = false,

                        });
                    }
                    catch
                    {
                        // Any exception, including one from GetExecutor, ends up here. Only the
                        // status "Faulted" is recorded: for ids 1, 2, 3 with 2 throwing, the
                        // results are Success, Faulted, Success.
                        values.Add(new CaseActionResult()
                        {
                            CaseId = i,
                            Status = "Faulted",
                            Failed = true,

                        });
                    }
                }

                // Assigned after the loop, so the context holds results only once every case has
                // been tried.
                operationContext.CaseActionsResults = values;
            }
        }

    }
}
