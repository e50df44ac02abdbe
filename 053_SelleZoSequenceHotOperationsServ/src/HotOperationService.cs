/*
 * Base for hot-operations web services. It resolves the hot-operation runtime from the engine once
 * per instance and uses that runtime's resource manager for localized messages. It lists
 * hot-operation solutions and resource groups. It also turns per-item executor results into a
 * MultipleItemsCommandResult ordered by the ids the caller sent. SolutionItem is the serialized
 * name and id pair returned for each solution.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.ServiceModel.Security;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.HotOperations.Services
{
    public class HotOperationService : FilterableService
    {
        /// <summary>
        /// Cached after the first lookup through HotOperationRuntime, then reused for the
        /// instance's lifetime.
        /// </summary>
        private IHotOperationRuntime hotOperationRuntime;

        protected IHotOperationRuntime HotOperationRuntime
        {
            get
            {
                if (hotOperationRuntime == null)
                {
                    hotOperationRuntime = Current.Engine.GetService<IHotOperationRuntime>();
                }

                return hotOperationRuntime;
            }
        }

        /// <summary>
        /// Localized strings, such as error descriptions, come from the hot-operation runtime's
        /// resource manager.
        /// </summary>
        protected override System.Resources.ResourceManager ResourceManager
        {
            get { return HotOperationRuntime.ResourceManager; }
        }

        /// <summary>
        /// The user the engine authenticated for the call.
        /// </summary>
        protected AuthenticatedUser AuthenticatedUser
        {
            get { return Engine.GetCurrentUser(); }
        }

        [XsrfTokenOperationBehavior]
        public List<SolutionItem> GetHotOperationsSolutions()
        {
            var definitions = Engine.GetService<IWorkflowDefinitionService>();
            // Solutions of other types are skipped; the result keeps the definition service's
            // order.
            return definitions.Solutions.OfType<HotOperationSolution>().Select(s =>
            {
                return new SolutionItem() { Name = s.Name, Id = s.Id };
            }).ToList();
        }

        [XsrfTokenOperationBehavior]
        public List<ObsMember> GetResourceGroups(int groupId)
        {
            // Each resource group is reduced to its id and name.
            return HotOperationRuntime.GetResourceGroups(groupId).Select(info =>
            {
                return new ObsMember(info.Id, info.Name);
            }).ToList();
        }

        protected MultipleItemsCommandResult GetMultipleItemsCommandResult(IEnumerable<TaskActionResult> taskActionList, IEnumerable<long> taskId)
        {
            // A null result list is treated as empty, which gives an empty result rather than an
            // exception.
            if (taskActionList == null)
            {
                taskActionList = new List<TaskActionResult>();
            }

            MultipleItemsCommandResult multipleItemsResult = new MultipleItemsCommandResult();

            // Output follows the order of the requested ids, not of the results. An id with no
            // result is left out, and a repeated id is reported again. For example, ids 3, 1, 4
            // with results for 1 and 3 give entries for 3 and then 1.
            foreach (long id in taskId)
            {
                // A linear search runs for every id, and the first result with a matching id wins.
                TaskActionResult result = taskActionList.FirstOrDefault(a => a.TaskId == id);
                if (result != null)
                {
                    multipleItemsResult.Add(new CommandResult(result.TaskId.ToString(), result.Failed, result.Status.ToString()));
                }
            }
            return multipleItemsResult;
        }

        /// <summary>
        /// Same matching and ordering as the task overload, keyed on CaseId.
        /// </summary>
        protected MultipleItemsCommandResult GetMultipleItemsCommandResult(IEnumerable<CaseActionResult> caseActionList, IEnumerable<long> cases)
        {
            if (caseActionList == null)
            {
                caseActionList = new List<CaseActionResult>();
            }

            MultipleItemsCommandResult multipleItemsResult = new MultipleItemsCommandResult();

            foreach (long id in cases)
            {
                CaseActionResult result = caseActionList.FirstOrDefault(a => a.CaseId == id);
                if (result != null)
                {
                    multipleItemsResult.Add(new CommandResult(result.CaseId.ToString(), result.Failed, result.Status.ToString()));
                }
            }
            return multipleItemsResult;
        }
    }

    [System.Runtime.Serialization.DataContract]
    public class SolutionItem
    {
        [System.Runtime.Serialization.DataMember]
        public string Name { get; set; }

        [System.Runtime.Serialization.DataMember]
        public System.Guid Id { get; set; }
    }
}
