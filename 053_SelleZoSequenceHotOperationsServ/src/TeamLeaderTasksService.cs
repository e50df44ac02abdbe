/*
 * Serves the team-leader task grid and its task actions over WCF web endpoints. As in the
 * ops-manager service, each view call stores the request's solution id on the instance, so column
 * metadata can use that solution's master workflow space. The two request types go to different
 * view services: allocated-task views use TeamLeaderTasksViewService, while the by-member-and-team
 * request uses TeamMemberTasksViewService. Reassign and reset calls run on the solution's executor
 * and return per-task results. Return calls work per activity instance and turn exceptions into
 * failed results.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.UI.Commands;
using CommandResult = SelleZo.Sequence.Flowtime.Services.CommandResult;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.ServiceModel.Web;
using System.Web;

namespace SelleZo.Sequence.HotOperations.Services
{
    using Diagnostics = SelleZo.Sequence.Diagnostics;

    public class TeamLeaderTasksService : HotOperationService, ITeamLeaderTasksService, IGridService
    {
        /// <summary>
        /// Per-instance state, set by each operation before Columns or WorkflowSpace are read.
        /// </summary>
        protected Guid SolutionId { get; set; }

        /// <summary>
        /// Resolved on each read; null when the id is empty, the solution is unknown, or it has no
        /// master workflow.
        /// </summary>
        protected WorkflowSpace WorkflowSpace => this.GetWorkflowSpace(this.SolutionId);

        private IWorkflowDefinitionService WorkflowDefinitionService => WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(TeamLeaderTasksViewRequest request)
        {
            // An empty solution id returns null without touching SolutionId.
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }

            this.SolutionId = request.SolutionId;
            // The default filter is added before the view service is built from the request.
            this.AddDefualtFilterToRequest(request);
            return new TeamLeaderTasksViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(TeamLeaderTasksByMemberAndTeamViewRequest request)
        {
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }

            this.SolutionId = request.SolutionId;
            this.AddDefualtFilterToRequest(request);
            // The by-member-and-team request is served by TeamMemberTasksViewService, not the
            // team-leader view service used above.
            return new TeamMemberTasksViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, TeamLeaderTasksViewRequest request)
        {
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }

            this.SolutionId = request.SolutionId;
            this.AddDefualtFilterToRequest(request);
            // Same guard and default filter as GetData, then only the distinct values of the named
            // column are read.
            return new TeamLeaderTasksViewService(this, request).GetColumnValues(columnName);
        }

        [XsrfTokenOperationBehavior]
        public override ToolBar GetToolBar(string id)
        {
            try
            {
                // Failures are written to the event log and rethrown unchanged.
                return base.GetToolBar(id);
            }
            catch (Exception e)
            {
                Diagnostics.DiagnosticUtility.EventLog.LogError(e.Message, e);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns(Guid solutionId)
        {
            // Setting the id first makes WorkflowSpace, and the column arguments built in
            // OnMetaDataLoadColumns, refer to this solution.
            this.SolutionId = solutionId;
            return this.Columns;
        }

        protected override void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
        {
            base.OnMetaDataLoadColumns(e);
            // Each read of WorkflowSpace repeats the solution lookup; with no space, the base's
            // column arguments are left as they are.
            if (this.WorkflowSpace != null)
            {
                e.ColumnsArguments = new object[] { this.WorkflowSpace };
            }
        }

        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns()
        {
            try
            {
                // Relies on a SolutionId already on the instance; if none has been set, no
                // workflow space is passed to the columns.
                return this.Columns;
            }
            catch (Exception e)
            {
                Diagnostics.DiagnosticUtility.EventLog.LogError(e.Message, e);
                throw;
            }
        }

        public System.IO.Stream ExportToExcel(System.IO.Stream data)
        {
            Guid solutionId;
            // A missing or unparsable solutionId in the query string leaves SolutionId unchanged,
            // and the export still proceeds.
            if (GuidUtil.TryParse(HttpContext.Current.Request.QueryString["solutionId"], out solutionId))
            {
                this.SolutionId = solutionId;
            }

            return ExcelExport.DownloadExcelFile<TeamLeaderTasksViewRequest>(this, data);
        }

        private WorkflowSpace GetWorkflowSpace(Guid solutionId)
        {
            // Empty ids skip the definition-service lookup.
            if (solutionId != Guid.Empty)
            {
                Solution solution;
                // Also returns null when the solution has no master workflow, or that workflow's
                // Workflow is null.
                if (this.WorkflowDefinitionService.TryGetSolution(solutionId, out solution) && solution.MasterWorkflow?.Workflow != null)
                {
                    return solution.MasterWorkflow.Workflow.Space;
                }
            }

            return null;
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReassignTasksToUser(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, int userId)
        {
            try
            {
                // The executor is resolved per solution; any failure here lands in the catch
                // below.
                IHotOperationExecutor executor = HotOperationRuntime.GetExecutor(solutionId);

                // The operation is built for the authenticated user and targets exactly one user
                // id. It passes new CaseTask objects that carry only TaskId, so other fields set
                // by the caller are not forwarded.
                var result = executor.ReassignTasksToUsers(new TeamLeaderReassignTasksToUserOperationParameters(this.AuthenticatedUser.UserId) { UserIds = new int[] { userId }, CaseTasks = caseTasks.Select(ct => new CaseTask { TaskId = ct.TaskId }), GroupId = groupId });
                // Results are paired with the task ids taken from the caller's list.
                return GetMultipleItemsCommandResult(result, caseTasks.Select(ct => ct.TaskId));
            }
            catch
            {
                // Any exception sets 400 Bad Request with a generic message and is rethrown, so
                // the caller gets both the status and the fault.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReassignTasksToRole(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks, int roleId)
        {
            try
            {
                IHotOperationExecutor executor = HotOperationRuntime.GetExecutor(solutionId);
                // Unlike user reassignment, the caller's CaseTask objects are passed as they are,
                // with the single role wrapped in an array.
                IEnumerable<TaskActionResult> result = executor.ReassignTasksToRoles(groupId, caseTasks, new[] { roleId });

                return GetMultipleItemsCommandResult(result, caseTasks.Select(ct => ct.TaskId));
            }
            catch
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ResetAssignments(Guid solutionId, int groupId, IEnumerable<CaseTask> caseTasks)
        {
            try
            {
                IHotOperationExecutor executor = HotOperationRuntime.GetExecutor(solutionId);
                // Resets assignments within the group for the given tasks; results map back to the
                // caller's task ids as in the reassign calls.
                IEnumerable<TaskActionResult> result = executor.ResetAssignments(groupId, caseTasks);

                return GetMultipleItemsCommandResult(result, caseTasks.Select(ct => ct.TaskId));
            }
            catch
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public CommandResult ReturnActivity(Guid solutionId, long activityInstanceId)
        {
            try
            {
                // The executor is looked up by activity instance id alone, and the activity is
                // then returned.
                DynamicTaskActivityExecutor executor = DynamicTaskActivityExecutor.GetExecutor(activityInstanceId);
                executor.Return();
                return new CommandResult(activityInstanceId.ToString(), false);
            }
            catch (Exception e)
            {
                // The exception is not rethrown; it becomes a result carrying its message, so one
                // bad id does not stop the batch in ReturnActivities.
                return new CommandResult(activityInstanceId.ToString(), true, e.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReturnActivities(Guid solutionId, IEnumerable<long> activityInstancesId)
        {
            MultipleItemsCommandResult result = new MultipleItemsCommandResult();

            // Each id is handled independently by ReturnActivity. Example: for ids 10 and 11 where
            // 11 throws, the batch holds two results and the second carries the error message.
            foreach (long id in activityInstancesId)
            {
                result.Add(this.ReturnActivity(solutionId, id));
            }

            return result;
        }

        /// <summary>
        /// Explicit IGridService entry: other request types get null. A TeamLeaderTasksViewRequest
        /// always calls the matching GetData overload, including its empty-id check.
        /// </summary>
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            TeamLeaderTasksViewRequest viewRequest = request as TeamLeaderTasksViewRequest;
            if (viewRequest == null)
            {
                return null;
            }

            return this.GetData(viewRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            // Returns Columns directly, without the logging wrapper of the public GetColumns().
            return this.Columns;
        }
    }

    [DataContract]
    public class TeamLeaderTasksViewRequest : HotOperationsViewRequest
    {
        /// <summary>
        /// Instances built through this constructor default to tasks allocated to a user.
        /// </summary>
        public TeamLeaderTasksViewRequest()
        {
            this.AllocatedDynamicTasksViewType = AllocatedDynamicTasksViewType.AllocatedToUser;
        }

        [DataMember]
        public AllocatedDynamicTasksViewType AllocatedDynamicTasksViewType { get; set; }

        [DataMember]
        public string SearchString { get; set; }
    }

    /// <summary>
    /// Supplies the allocated-dynamic-task engine services to the list view base class: settings
    /// creation, row reading and distinct column values.
    /// </summary>
    internal class TeamLeaderTasksViewService : HotOperationsListViewService<TeamLeaderTasksViewRequest, ViewResponse>
    {
        internal TeamLeaderTasksViewService(ConfigurableService owner, TeamLeaderTasksViewRequest request)
            : base(owner, request)
        {
        }

        private IAllocatedDynamicTasksViewService DynamicTasksViewService
        {
            get
            {
                // Resolved from the engine on each access rather than cached.
                return this.Engine.GetService<IAllocatedDynamicTasksViewService>();
            }
        }

        private IAllocatedDynamicTasksColumnValuesViewService AllocatedDynamicTasksColumnValuesViewService
        {
            get
            {
                return this.Engine.GetService<IAllocatedDynamicTasksColumnValuesViewService>();
            }
        }

        protected override SelleZo.Sequence.Views.ViewSettings CreateSettings()
        {
            // The cast throws if the service returns settings of another type.
            return (AllocatedDynamicTasksViewSettings)this.DynamicTasksViewService.CreateViewSettings();
        }

        protected override SelleZo.Sequence.Views.ObjectDataReader GetView()
        {
            return this.DynamicTasksViewService.GetView(this.Settings);
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            // Reads from the same Settings object that GetView uses.
            return this.AllocatedDynamicTasksColumnValuesViewService.GetColumnValues(columnName, this.Settings);
        }

        protected override void PrepareSettings()
        {
            // Base preparation runs first, then the request's allocated view type is copied on;
            // the cast assumes Settings came from CreateSettings.
            base.PrepareSettings();

            ((AllocatedDynamicTasksViewSettings)this.Settings).AllocatedDynamicTasksViewType = this.DataRequest.AllocatedDynamicTasksViewType;
        }
    }
}
