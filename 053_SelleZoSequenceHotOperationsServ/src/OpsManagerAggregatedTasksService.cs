/*
 * Serves the operations-manager aggregated-tasks grid: list data, distinct column values, column
 * metadata, toolbar, Excel export and task reallocation. Read calls store the request's solution
 * in SolutionId, apply the default filter and run an OpsManagerAggregatedTasksViewService over
 * this instance, which queries dynamic tasks with aggregation turned on. SolutionId must be set
 * before Columns is read, so that OnMetaDataLoadColumns can pass the solution's WorkflowSpace to
 * the columns. Reallocation goes to the solution's hot-operation executor; on failure the call
 * gets a 400 response with a localized description before the exception is rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;

using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Query;
using SelleZo.Sequence.Utility;

using SelleZo.Sequence.UI.Commands;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.ServiceModel.Security;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// aggregated tasks service for operations managers
    /// </summary>
    public class OpsManagerAggregatedTasksService : HotOperationService, IOpsManagerAggregatedTasksService, IGridService
    {
        /// <summary>
        /// Solution of the current call; it is Guid.Empty until a call sets it.
        /// </summary>
        protected Guid SolutionId { get; set; }

        protected WorkflowSpace WorkflowSpace
        {
            get { return GetWorkflowSpace(this.SolutionId); }
        }

        private IWorkflowDefinitionService WorkflowDefinitionService
        {
            get { return WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>(); }
        }

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(OpsManagerTasksViewRequest request)
        {
            // Without a solution no query runs, and null is returned.
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }
            SolutionId = request.SolutionId;
            // The default filter is added to the request before the view service reads it.
            AddDefualtFilterToRequest(request);
            return new OpsManagerAggregatedTasksViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, OpsManagerTasksViewRequest request)
        {
            // Same guard as GetData: an empty solution returns null.
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }
            SolutionId = request.SolutionId;
            AddDefualtFilterToRequest(request);
            return new OpsManagerAggregatedTasksViewService(this, request).GetColumnValues(columnName);
        }

        [XsrfTokenOperationBehavior]
        public override ToolBar GetToolBar(string id)
        {
            try
            {
                // Errors are logged and then rethrown unchanged.
                return base.GetToolBar(id);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReallocateTasks(Guid solutionId, IEnumerable<long> tasks, int allocateTo)
        {
            try
            {
                // The runtime is resolved from the engine on each call, and the task ids go
                // straight to the executor together with the target allocation.
                IEnumerable<TaskActionResult> result = WorkflowRuntime.Engine.GetService<IHotOperationRuntime>()
                    .GetExecutor(solutionId).ReallocateTasks(tasks, allocateTo);

                return GetMultipleItemsCommandResult(result, tasks);
            }
            catch
            {
                // Any failure sets Bad Request with a localized description; the bare throw keeps
                // the original exception and its stack trace.
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns(Guid solutionId)
        {
            // Must come before Columns is read, so that column loading sees this solution's
            // WorkflowSpace.
            SolutionId = solutionId;
            return Columns;
        }

        protected override void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
        {
            base.OnMetaDataLoadColumns(e);
            // Column arguments are replaced only when the solution resolves to a WorkflowSpace;
            // otherwise the base arguments stand.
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
                // SolutionId is not touched here, so the column arguments follow whatever solution
                // was set last.
                return Columns;
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        public Stream ExportToExcel(Stream data)
        {
            Guid solutionId;
            // A missing or unparsable solutionId query value leaves SolutionId unchanged.
            if (GuidUtil.TryParse(HttpContext.Current.Request.QueryString["solutionId"], out solutionId))
            {
                SolutionId = solutionId;
            }

            // The export is typed for OpsManagerTasksViewRequest and receives this service
            // together with the posted stream.
            return ExcelExport.DownloadExcelFile<OpsManagerTasksViewRequest>(this, data);
        }

        #region private
        private WorkflowSpace GetWorkflowSpace(Guid solutionId)
        {
            Solution solution;
            // Returns null for an empty id, an unknown solution or a missing master workflow; each
            // check runs only when the earlier ones pass.
            if (solutionId != Guid.Empty &&
                WorkflowDefinitionService.TryGetSolution(solutionId, out solution) &&
                solution.MasterWorkflow != null && solution.MasterWorkflow.Workflow != null)
            {
                return solution.MasterWorkflow.Workflow.Space;
            }
            return null;
        }
        #endregion

        #region IGridService
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            // Other request types get null instead of an exception.
            var typedRequest = request as OpsManagerTasksViewRequest;
            if (typedRequest == null)
            {
                return null;
            }
            return this.GetData(typedRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            return base.Columns;
        }
        #endregion
    }
}
