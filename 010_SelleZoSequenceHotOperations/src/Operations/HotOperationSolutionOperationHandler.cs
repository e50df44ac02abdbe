/*
 * Shared base for the hot-operation handlers. It seals the framework's Invoke so each subclass
 * only implements Execute. It also supplies helpers that turn the data provider's failed actions
 * into one result per requested task or case id.
 */
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.HotOperations.Data;
using SelleZo.Sequence.HotOperations.IntegrationEvents;
using SelleZo.Sequence.HotOperations.Localization;
using SelleZo.Sequence.HotOperations.Logging;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.HotOperations.Operations
{
    internal abstract class HotOperationSolutionOperationHandler<T> : OperationHandler<T> where T : HotOperationSolutionOperationContext
    {
        internal HotOperationSolutionOperationHandler()
        {
        }

        /// <summary>
        /// Sealed so subclasses cannot replace the dispatch; all operation work lives in Execute.
        /// </summary>
        protected sealed override void Invoke(T operationContext)
        {
            Execute(operationContext);
        }

        protected abstract void Execute(T operationContext);

        /// <summary>
        /// Produces one entry per input id, in input order and including duplicates. Ids with a
        /// matching failed action take that action's result; the rest get a success result. Failed
        /// actions whose id is not in taskIds are dropped. Example: ids [5, 7] with failures [id 7]
        /// give [5 Succeeded, 7 built from the failure].
        /// </summary>
        protected static List<TaskActionResult> CreateTaskActionResults(IEnumerable<long> taskIds, IEnumerable<ActionResult> failedActions)
        {
            var taskActions = new List<TaskActionResult>();

            foreach(var taskId in taskIds)
            {
                // Linear scan of failedActions for each id; when several share an id, the first
                // match wins.
                var failed = failedActions.FirstOrDefault(a => a.Id == taskId);
                if (failed != null)
                {
                    taskActions.Add(new TaskActionResult(failed));
                }
                else
                {
                    taskActions.Add(new TaskActionResult(taskId));
                }
            }

            return taskActions;
        }

        /// <summary>
        /// Same matching as CreateTaskActionResults, producing CaseActionResult entries keyed by
        /// case id.
        /// </summary>
        protected static List<CaseActionResult> CreateCaseActionResults(IEnumerable<long> caseIds, IEnumerable<ActionResult> failedActions)
        {
            var caseActions = new List<CaseActionResult>();

            foreach (var caseId in caseIds)
            {
                var failed = failedActions.FirstOrDefault(a => a.Id == caseId);
                if (failed != null)
                {
                    caseActions.Add(new CaseActionResult(failed));
                }
                else
                {
                    caseActions.Add(new CaseActionResult(caseId));
                }
            }

            return caseActions;
        }
    }
}
