/*
 * Web operations for an aggregated hot-cases grid: reading rows, column definitions and distinct
 * column values, Excel export, and bulk commands that reallocate tasks or cases, change case
 * properties and set or clear case importance. Each read first stores the request's solution id in
 * SolutionId. This matters because WorkflowSpace is resolved from it on every access, and
 * OnMetaDataLoadColumns passes that space on as column arguments. Reads are handed to a new
 * AggregatedHotCasesViewService. The "all cases" commands rerun the view for its CaseId column,
 * drop ignored ids and delegate to the per-case command. Command failures set a 400 status with a
 * localized description and rethrow.
 */
using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel.Security;
using SelleZo.Sequence.Utility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Web;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.HotOperations.Operations;
using System.Net;
using System.Runtime.Serialization.Json;
using SelleZo.Sequence.Flowtime.Services.Localization;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.UI.Commands;
using System.IO;
using SelleZo.Sequence.Views;
using System.Resources;
using System.Web;
using System.Collections;

namespace SelleZo.Sequence.HotOperations.Services
{
    public class AggregatedHotCasesService : HotOperationService, IAggregatedHotCasesService, IGridService
    {
        /// <summary>
        /// Set by the entry points before columns or data are read; holds Guid.Empty until one of
        /// them assigns it.
        /// </summary>
        protected Guid SolutionId { get; set; }
        /// <summary>
        /// Recomputed from SolutionId on every access, not cached, and null whenever the solution
        /// cannot be resolved.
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
                return Current.Engine.GetService<IWorkflowDefinitionService>();
            }
        }

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(HotCasesViewRequest request)
        {
            // Checked before SolutionId is overwritten, so an empty id leaves any earlier value in
            // place.
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }

            SolutionId = request.SolutionId;

            // Updates the request before the view service is constructed, because PrepareSettings
            // copies fields such as FilterExpression from this request into the view settings.
            AddDefualtFilterToRequest(request);
            return new AggregatedHotCasesViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, HotCasesViewRequest request)
        {
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }

            SolutionId = request.SolutionId;

            AddDefualtFilterToRequest(request);
            // Returns one column's values under the same solution, group and filter handling as
            // GetData; GetIDsCases relies on this with "CaseId".
            return new AggregatedHotCasesViewService(this, request).GetColumnValues(columnName);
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
                // The failure is logged and then rethrown with its original stack by throw;, so
                // callers still receive the exception.
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns(Guid solutionId)
        {
            // Assigned before Columns is read so that WorkflowSpace, and with it the column
            // arguments set in OnMetaDataLoadColumns, refer to this solution.
            this.SolutionId = solutionId;
            return Columns;
        }

        protected override void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
        {
            base.OnMetaDataLoadColumns(e);
            // When no workflow space is found, the arguments left by the base call stay as they
            // are.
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
                // Uses whatever SolutionId this instance currently holds, which is Guid.Empty
                // unless another call set it.
                return Columns;
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReallocateTasks(Guid solutionId,
            IEnumerable<TaskAllocation> taskAllocation, int allocateTo)
        {
            try
            {
                // ToList enumerates the executor's results inside the try, so errors raised during
                // enumeration also become a 400 response.
                var result = HotOperationRuntime.GetExecutor(solutionId).ReallocateTasks(taskAllocation, allocateTo).ToList();
                // Results are matched back to the requested task ids in request order.
                return GetMultipleItemsCommandResult(result, taskAllocation.Select(t => t.TaskId));
            }
            catch
            {
                // Marks the HTTP response as a bad request with a localized description, then
                // rethrows so the fault still propagates.
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReallocateCases(Guid solutionId,
            int opsManagerGroupId, IEnumerable<long> cases, int allocateTo)
        {
            try
            {
                var result = HotOperationRuntime.GetExecutor(solutionId).ReallocateCases(opsManagerGroupId, cases, allocateTo).ToList();
                return GetMultipleItemsCommandResult(result, cases);
            }
            catch
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReallocateAllCases(HotCasesViewRequest request,
            IEnumerable<long> ignoreCases, int allocateTo)
        {
            // The id list is rebuilt from the view on the server rather than taken from the
            // client. For example, CaseId values 5, 7, 5, 9 with ignoreCases 7 give 5, 9, because
            // Except also removes duplicates.
            var cases = GetIDsCases(request, ignoreCases);
            // The request's GroupId serves as the ops manager group.
            return ReallocateCases(request.SolutionId, request.GroupId, cases, allocateTo);
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ChangeProperties(Guid solutionId, int opsManagerGroupId,
            IEnumerable<long> cases, Dictionary<string, object> properties)
        {
            try
            {
                // Keys are copied with ToList because values are replaced inside the loop, which
                // would invalidate an enumerator over the live key collection.
                foreach (var key in properties.Keys.ToList())
                {
                    DateTime result;
                    // Only values that look like, and parse as, data contract JSON dates are
                    // converted from the current user's time to engine time; all other values are
                    // sent on unchanged.
                    if (DataContractJsonUtil.CanConvertToDateTime(properties[key]) && DataContractJsonUtil.TryDataContractDateTimeParse(properties[key], out result))
                    {
                        properties[key] = Engine.CurrentUserTimeToEngineTime(result);
                    }
                }

                IHotOperationExecutor executor = HotOperationRuntime.GetExecutor(solutionId);

                // UpdateCases results are not materialized here; they are enumerated inside
                // GetMultipleItemsCommandResult, still within this try.
                return GetMultipleItemsCommandResult(executor.UpdateCases(opsManagerGroupId, cases, properties), cases);
            }
            catch
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ChangeAllCasesProperties(HotCasesViewRequest request,
            IEnumerable<long> ignoreCases, Dictionary<string, object> properties)
        {
            var cases = GetIDsCases(request, ignoreCases);
            return ChangeProperties(request.SolutionId, request.GroupId, cases, properties);
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkCasesAsImportant(Guid solutionId,
            int opsManagerGroupId, IEnumerable<long> cases)
        {
            try
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                // Importance is set through the generic property update under the
                // scmCaseImportance key, so it shares ChangeProperties' executor call and error
                // response.
                properties.Add("scmCaseImportance", true);
                return ChangeProperties(solutionId, opsManagerGroupId, cases, properties);
            }
            catch
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkAllCasesAsImportant(HotCasesViewRequest request,
            IEnumerable<long> ignoreCases)
        {
            var cases = GetIDsCases(request, ignoreCases);
            return MarkCasesAsImportant(request.SolutionId, request.GroupId, cases);
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult UnMarkCasesAsImportant(Guid solutionId,
            int opsManagerGroupId, IEnumerable<long> cases)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();
            properties.Add("scmCaseImportance", false);
            // Same update as MarkCasesAsImportant but with false; on failure the response status
            // is set by ChangeProperties.
            return ChangeProperties(solutionId, opsManagerGroupId, cases, properties);
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult UnMarkAllCasesAsImportant(HotCasesViewRequest request,
            IEnumerable<long> ignoreCases)
        {
            var cases = GetIDsCases(request, ignoreCases);
            return UnMarkCasesAsImportant(request.SolutionId, request.GroupId, cases);
        }

        public Stream ExportToExcel(Stream data)
        {
            Guid guidId;
            // If the query string has no parsable solutionId, SolutionId keeps its current value
            // and the export runs against that.
            if (GuidUtil.TryParse(HttpContext.Current.Request.QueryString["solutionId"], out guidId))
            {
                SolutionId = guidId;
            }

            return ExcelExport.DownloadExcelFile<HotCasesViewRequest>(this, data);
        }

        #region Private methods

        private WorkflowSpace GetWorkflowSpace(Guid solutionId)
        {
            Sequence.Solution solution;
            // Returns null for an empty id, an unknown solution, or a solution without a master
            // workflow. The checks short-circuit in that order, so TryGetSolution is never called
            // for an empty id.
            if (solutionId != Guid.Empty &&
                    WorkflowDefinitionService.TryGetSolution(solutionId, out solution) &&
                    solution.MasterWorkflow != null && solution.MasterWorkflow.Workflow != null)
                return solution.MasterWorkflow.Workflow.Space;

            return null;
        }

        private IEnumerable<long> GetIDsCases(HotCasesViewRequest request, IEnumerable<long> ignoreCases)
        {
            // Cast<long> requires the values to be boxed longs; the result stays lazy over the
            // list that GetColumnValues returned.
            var cases = GetColumnValues("CaseId", request).Cast<long>();
            if (ignoreCases != null)
            {
                cases = cases.Except(ignoreCases);
            }
            return cases;
        }
        #endregion

        #region IGridService implementation
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            // Only a HotCasesViewRequest is accepted; any other ListViewRequest, or null, yields a
            // null response.
            var request1 = request as HotCasesViewRequest;
            if (request1 == null)
            {
                return null;
            }

            return GetData(request1);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            // Unlike GetColumns(Guid), this does not set SolutionId, so the columns follow
            // whatever solution the instance already holds.
            return base.Columns;
        }
        #endregion
    }
}
