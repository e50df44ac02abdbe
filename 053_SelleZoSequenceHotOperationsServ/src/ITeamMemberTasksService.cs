/*
 * Exposes the team-member tasks grid as a JSON web service. It reads rows and distinct column
 * values, describes the columns and toolbar, fetches or returns tasks (one, a list of ids, or
 * every task the current view shows) and exports to Excel. Grid reads build a
 * TeamMemberTasksViewService from the request, while fetch and return call
 * DynamicTaskActivityExecutor for each activity instance id. SolutionId is shared instance state:
 * each operation that names a solution stores it first, and WorkflowSpace and the column metadata
 * are derived from it. Bulk operations report one outcome per item instead of failing as a whole.
 */
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.Flowtime.Services.Aspects;
using System.ServiceModel;
using System.ServiceModel.Web;
using SelleZo.Sequence.UI.Commands;
using CommandResult = SelleZo.Sequence.Flowtime.Services.CommandResult;
using SelleZo.Sequence.Flowtime.Services.Views;
using System.Collections.Generic;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Diagnostics;
using System.IO;
using System.Web;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.HotOperations.Activities;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using System;
using System.Linq;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// Every operation except the Excel export uses JSON and carries the XSRF token behavior; the
    /// POST operations wrap their parameters by name in the request body.
    /// </summary>
    [ServiceContract]
    public interface ITeamMemberTasksService : IGridService
    {
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        ViewResponse GetData(TeamMemberTasksViewRequest request);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        List<object> GetColumnValues(string columnName, TeamMemberTasksViewRequest request);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        new ToolBar GetToolBar(string id);
        
        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns(Guid solutionId);

        [OperationContract]
        [WebGet(ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedResponse)]
        [XsrfTokenOperationBehavior]
        ViewColumnsCollection GetColumns();        
        
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        CommandResult FetchActivity(Guid solutionId, long activityInstanceId);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult FetchActivities(Guid solutionId, IEnumerable<long> activityInstancesId);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult FetchAllActivities(TeamMemberTasksViewRequest request, IEnumerable<long> ignoreActivities);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        CommandResult ReturnActivity(Guid solutionId, long activityInstanceId);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReturnActivities(Guid solutionId, IEnumerable<long> activityInstancesId);

        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        [XsrfTokenOperationBehavior]
        MultipleItemsCommandResult ReturnAllActivities(TeamMemberTasksViewRequest request, IEnumerable<long> ignoreActivities);

        [OperationContract]
        [WebInvoke(UriTemplate = "export/excel?solutionId={solutionId}", Method = "POST", ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
        Stream ExportToExcel(Stream data);
    }

    public class TeamMemberTasksService
         : HotOperationService, ITeamMemberTasksService
    {
        /// <summary>
        /// Each operation that receives a solution sets this before it uses the view or the
        /// columns; Guid.Empty makes WorkflowSpace null.
        /// </summary>
        protected Guid SolutionId { get; set; }
        /// <summary>
        /// Resolved again on every read, so each read repeats the solution lookup.
        /// </summary>
        protected WorkflowSpace WorkflowSpace
        {
            get
            {
                return GetWorkflowSpace(SolutionId);
            }
        }

        private IWorkflowDefinitionService WorkflowDefinitionService
        {
            get
            {
                return WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();
            }
        }

        /// <summary>
        /// Returns null rather than an empty response when the request names no solution. Otherwise
        /// it stores the solution, runs AddDefualtFilterToRequest on the request and lets a new
        /// view service produce the rows.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(TeamMemberTasksViewRequest request)
        {
            if (request.SolutionId == Guid.Empty)
                return null;
            SolutionId = request.SolutionId;
            AddDefualtFilterToRequest(request);
            TeamMemberTasksViewService service = new TeamMemberTasksViewService(this, request);
            
            return service.GetData();
        }

        /// <summary>
        /// Uses the same guard and request preparation as GetData but returns the values of one
        /// column; GetIDsActivities depends on this for TaskId.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, TeamMemberTasksViewRequest request)
        {
            if (request.SolutionId == Guid.Empty)
                return null;
            SolutionId = request.SolutionId;
            AddDefualtFilterToRequest(request);
            TeamMemberTasksViewService service = new TeamMemberTasksViewService(this, request);

            return service.GetColumnValues(columnName);
        }

        [XsrfTokenOperationBehavior]
        public override ToolBar GetToolBar(string id)
        {
            try
            {
                return base.GetToolBar(id);
            }
            catch (Exception ex)
            {
                // The failure is logged to the event log and rethrown with throw, so callers still
                // see the original exception and stack trace.
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// SolutionId is stored before Columns is read because WorkflowSpace, which
        /// OnMetaDataLoadColumns passes on as column arguments, is derived from it.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns(Guid solutionId)
        {
            SolutionId = solutionId;
            return Columns;
        }

        /// <summary>
        /// Uses the same log-and-rethrow as GetToolBar; this overload leaves SolutionId as the last
        /// call set it.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns()
        {
            try
            {
                return Columns;
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        /// <summary>
        /// Any exception becomes a CommandResult with the id, a true flag and the exception
        /// message, so bulk callers continue past a failing item. Success gives a false flag and an
        /// empty message.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public CommandResult FetchActivity(Guid solutionId, long activityInstanceId)
        {
            try
            {
                DynamicTaskActivityExecutor.GetExecutor(activityInstanceId).Fetch();
                return new CommandResult(activityInstanceId.ToString(), false, string.Empty);
            }
            catch (Exception exception)
            {
                return new CommandResult(activityInstanceId.ToString(), true, exception.Message);
            }
        }

        /// <summary>
        /// Calls FetchActivity once per id, in order, and collects one result for each; an empty
        /// list gives an empty result.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult FetchActivities(Guid solutionId, IEnumerable<long> activityInstancesId)
        {
            MultipleItemsCommandResult result = new MultipleItemsCommandResult();
            foreach (long activityInstanceId in activityInstancesId)
            {
                result.Add(FetchActivity(solutionId, activityInstanceId));
            }
            return result;
        }

        /// <summary>
        /// Fetches every task the request's view would show, except the ignored ids.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult FetchAllActivities(TeamMemberTasksViewRequest request, IEnumerable<long> ignoreActivities)
            {
            IEnumerable<long> activities = GetIDsActivities(request, ignoreActivities);
            return FetchActivities(request.SolutionId, activities);
        }

        /// <summary>
        /// Mirrors FetchActivity but calls Return on the executor, with the same per-item error
        /// capture.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public CommandResult ReturnActivity(Guid solutionId, long activityInstanceId)
        {
            try
            {
                DynamicTaskActivityExecutor.GetExecutor(activityInstanceId).Return();
                return new CommandResult(activityInstanceId.ToString(), false, string.Empty);
            }
            catch (Exception exception)
            {
                return new CommandResult(activityInstanceId.ToString(), true, exception.Message);
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReturnActivities(Guid solutionId, IEnumerable<long> activityInstancesId)
        {
            MultipleItemsCommandResult result = new MultipleItemsCommandResult();
            foreach (long activityInstanceId in activityInstancesId)
            {
                result.Add(ReturnActivity(solutionId, activityInstanceId));
            }
            return result;
        }

        /// <summary>
        /// Mirrors FetchAllActivities, returning the tasks instead of fetching them.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReturnAllActivities(TeamMemberTasksViewRequest request, IEnumerable<long> ignoreActivities)
        {
            IEnumerable<long> activities = GetIDsActivities(request, ignoreActivities);
            return ReturnActivities(request.SolutionId, activities);
        }

        /// <summary>
        /// The solution comes from the export URI's query string rather than from a parameter. If
        /// it is missing or does not parse, SolutionId keeps its previous value. The posted stream
        /// goes to ExcelExport together with this service and the request type.
        /// </summary>
        public Stream ExportToExcel(Stream data)
        {
            Guid solutionId;
            if (GuidUtil.TryParse(HttpContext.Current.Request.QueryString["solutionId"], out solutionId))
            {
                SolutionId = solutionId;
            }

            return ExcelExport.DownloadExcelFile<TeamMemberTasksViewRequest>(this, data);
        }

        /// <summary>
        /// Calls the base first, then replaces ColumnsArguments with the solution's workflow space
        /// only when one resolves; otherwise the base's arguments stand.
        /// </summary>
        protected override void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
        {
            base.OnMetaDataLoadColumns(e);
            if (this.WorkflowSpace != null) {
                e.ColumnsArguments = new object[] { this.WorkflowSpace };
            }
        }

        /// <summary>
        /// Returns null when the id is empty, the solution is unknown, or it has no master workflow
        /// or workflow; otherwise returns the master workflow's space.
        /// </summary>
        private WorkflowSpace GetWorkflowSpace(Guid solutionId)
        {
            Solution solution;
            if (solutionId != Guid.Empty
                && WorkflowDefinitionService.TryGetSolution(solutionId, out solution)
                && solution.MasterWorkflow != null && solution.MasterWorkflow.Workflow != null) {
                return solution.MasterWorkflow.Workflow.Space;
            }
            
            return null;
        }

        /// <summary>
        /// Grid callers that pass any other ListViewRequest type get null instead of an exception.
        /// </summary>
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            TeamMemberTasksViewRequest dynamicRequest = request as TeamMemberTasksViewRequest;
            if (dynamicRequest == null)
                return null;

            return GetData(dynamicRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            return Columns;
        }

        /// <summary>
        /// Example: TaskId values 5, 7 and 9 with ignoreActivities {7} give 5 and 9.
        /// Cast&lt;long&gt; requires each value to be a boxed long. Except also removes duplicate
        /// ids, which stay in place when the ignore list is null. Cast and Except are lazy, so the
        /// filtering happens while the caller enumerates.
        /// </summary>
        private IEnumerable<long> GetIDsActivities(TeamMemberTasksViewRequest request, IEnumerable<long> ignoreActivities)
        {
            IEnumerable<long> activities = GetColumnValues("TaskId", request).Cast<long>();
            if (ignoreActivities != null) {
                activities = activities.Except(ignoreActivities);
            }
            return activities;
        }
    }
}
