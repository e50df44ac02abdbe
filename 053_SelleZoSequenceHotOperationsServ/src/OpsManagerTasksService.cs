/*
 * Serves the ops-manager task grid over WCF web endpoints. Each view request carries a solution
 * id, which is stored on the service instance before a view service is built; that id then drives
 * column metadata by resolving the solution's master workflow space. OpsManagerTasksViewService
 * turns a request into dynamic task view settings, copies the view type across, and reads rows or
 * distinct column values from engine services. Task reallocation has no return value and reports
 * its outcome only through the HTTP status code and status description.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.UI.Commands;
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

    public class OpsManagerTasksService : HotOperationService, IOpsManagerTasksService, IGridService
    {
        /// <summary>
        /// HTTP 207 Multi-Status, cast from its number; used when some but not all tasks in a batch
        /// reallocation fail.
        /// </summary>
        private const HttpStatusCode MultiStatus = (HttpStatusCode)207;

        /// <summary>
        /// Set by each operation from its request or query string before Columns or WorkflowSpace
        /// are read, so it is per-instance state that later calls depend on.
        /// </summary>
        protected Guid SolutionId { get; set; }

        /// <summary>
        /// Recomputed on every read; it is null for an empty id, an unknown solution, or one
        /// without a master workflow.
        /// </summary>
        protected WorkflowSpace WorkflowSpace => this.GetWorkflowSpace(this.SolutionId);

        private IWorkflowDefinitionService WorkflowDefinitionService => WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(OpsManagerTasksViewRequest request)
        {
            // An empty solution id yields a null response rather than an error, and SolutionId is
            // left unchanged.
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }

            this.SolutionId = request.SolutionId;
            // The default filter is added to the request before the view service is created from
            // it.
            this.AddDefualtFilterToRequest(request);
            return new OpsManagerTasksViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, OpsManagerTasksViewRequest request)
        {
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }

            this.SolutionId = request.SolutionId;
            this.AddDefualtFilterToRequest(request);
            return new OpsManagerTasksViewService(this, request).GetColumnValues(columnName);
        }

        [XsrfTokenOperationBehavior]
        public void ReallocateTasks(Guid solutionId, TaskAllocation[] taskAllocation, int allocateTo)
        {
            try
            {
                // Counts failed allocation results from the solution's executor; the count alone
                // decides which status is reported below.
                var failures = WorkflowRuntime.Engine.GetService<IHotOperationRuntime>().GetExecutor(solutionId).ReallocateTasks(taskAllocation, allocateTo).ToList().Count(r => r.Failed);

                // Example: 3 allocations with 0 failures give the plural success text; 1 failure
                // out of 3 gives status 207 with a formatted message; a single allocation that
                // fails gives 409 Conflict.
                if (failures == 0)
                {
                    string responseDesc = taskAllocation.Length > 1 ? this.ResourceManager.GetString("TasksAllocatedGroup") : this.ResourceManager.GetString("TaskAllocatedGroup");
                    WebOperationContext.Current.OutgoingResponse.StatusDescription = responseDesc;
                }
                else if (taskAllocation.Length > 1)
                {
                    // The format string receives the failure count first and the total second,
                    // e.g. 1 and 3.
                    var description = string.Format(this.ResourceManager.GetString("CouldNotAllocatedTasks"), failures, taskAllocation.Length);
                    WebOperationContext.Current.OutgoingResponse.StatusCode = MultiStatus;
                    WebOperationContext.Current.OutgoingResponse.StatusDescription = description;
                }
                else
                {
                    var description = this.ResourceManager.GetString("CouldNotAllocateTask");
                    WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.Conflict;
                    WebOperationContext.Current.OutgoingResponse.StatusDescription = description;
                }
            }
            catch
            {
                // Any exception, including one from the executor lookup, sets 400 Bad Request with
                // a generic message and is rethrown, so the caller still sees the fault.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public override ToolBar GetToolBar(string id)
        {
            // Errors are written to the event log and rethrown unchanged.
            try
            {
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
            // Storing the id first makes WorkflowSpace, and so the column arguments built in
            // OnMetaDataLoadColumns, refer to this solution.
            this.SolutionId = solutionId;
            return this.Columns;
        }

        protected override void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
        {
            base.OnMetaDataLoadColumns(e);
            // Each read of WorkflowSpace repeats the solution lookup; when it is null, the base's
            // column arguments are kept.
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
                // Uses whatever SolutionId is already on the instance; if none has been set, no
                // workflow space is added to the column arguments.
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
            // A missing or unparsable solutionId query value leaves SolutionId as it was, and the
            // export still runs.
            if (GuidUtil.TryParse(HttpContext.Current.Request.QueryString["solutionId"], out solutionId))
            {
                this.SolutionId = solutionId;
            }

            return ExcelExport.DownloadExcelFile<OpsManagerTasksViewRequest>(this, data);
        }

        private WorkflowSpace GetWorkflowSpace(Guid solutionId)
        {
            // Empty ids skip the definition-service lookup entirely.
            if (solutionId != Guid.Empty)
            {
                Solution solution;
                // The null-conditional check covers both a missing master workflow and one whose
                // Workflow is null.
                if (this.WorkflowDefinitionService.TryGetSolution(solutionId, out solution) && solution.MasterWorkflow?.Workflow != null)
                {
                    return solution.MasterWorkflow.Workflow.Space;
                }
            }

            return null;
        }

        /// <summary>
        /// Explicit IGridService entry point: requests of any other type get null instead of an
        /// exception, and matching ones take the public GetData path, including its empty-id check.
        /// </summary>
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            OpsManagerTasksViewRequest viewRequest = request as OpsManagerTasksViewRequest;
            if (viewRequest == null)
            {
                return null;
            }

            return this.GetData(viewRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            // Returns Columns directly, without the event-log wrapping of the public GetColumns().
            return this.Columns;
        }
    }

    [DataContract]
    public class OpsManagerTasksViewRequest : HotOperationsViewRequest
    {
        /// <summary>
        /// Instances built through this constructor default to the Unassigned view type.
        /// </summary>
        public OpsManagerTasksViewRequest()
        {
            this.DynamicTasksViewType = DynamicTasksViewType.Unassigned;
        }

        [DataMember]
        public DynamicTasksViewType DynamicTasksViewType { get; set; }

        [DataMember]
        public string SearchString { get; set; }
    }

    /// <summary>
    /// Supplies the engine-backed pieces the list view base class works with: settings creation,
    /// row reading and distinct column values, all from the dynamic task view services.
    /// </summary>
    internal class OpsManagerTasksViewService : HotOperationsListViewService<OpsManagerTasksViewRequest, ViewResponse>
    {
        internal OpsManagerTasksViewService(ConfigurableService owner, OpsManagerTasksViewRequest request)
            : base(owner, request)
        {
        }

        private IDynamicTasksViewService DynamicTasksViewService
        {
            get
            {
                // Resolved from the engine on each access rather than cached.
                return this.Engine.GetService<IDynamicTasksViewService>();
            }
        }

        private IDynamicTasksColumnValuesViewService DynamicTasksColumnValuesViewService
        {
            get
            {
                return this.Engine.GetService<IDynamicTasksColumnValuesViewService>();
            }
        }

        protected override SelleZo.Sequence.Views.ViewSettings CreateSettings()
        {
            // The cast throws InvalidCastException if the service returns settings of another
            // type.
            return (DynamicTasksViewSettings)this.DynamicTasksViewService.CreateViewSettings();
        }

        protected override SelleZo.Sequence.Views.ObjectDataReader GetView()
        {
            return this.DynamicTasksViewService.GetView(this.Settings);
        }

        protected override List<object> GetColumnValuesData(string columnName)
        {
            // Reads from the same Settings object that GetView uses.
            return this.DynamicTasksColumnValuesViewService.GetColumnValues(columnName, this.Settings);
        }

        protected override void PrepareSettings()
        {
            // Base preparation runs first, then the request's view type is copied onto the
            // settings; the cast assumes Settings came from CreateSettings above.
            base.PrepareSettings();

            ((DynamicTasksViewSettings)this.Settings).DynamicTasksViewType = this.DataRequest.DynamicTasksViewType;
        }
    }
}
