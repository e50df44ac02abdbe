/*
 * Serves the hot-cases grid over web operations: list data, distinct column values, column
 * metadata, toolbar, Excel export and bulk case and task commands. Read calls store the request's
 * solution in the SolutionId property, apply the default filter and hand the request to a
 * HotCasesViewService built around this instance. SolutionId is state shared across members. It
 * must be set before Columns is read, so that OnMetaDataLoadColumns can pass the solution's
 * WorkflowSpace as column arguments. Command calls delegate to the solution's hot-operation
 * executor; on any failure they set a 400 status with a localized description and then rethrow.
 * The IGridService members give the generic grid and export code access to the same data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IdentityModel.Claims;
using System.IdentityModel.Policy;
using System.Linq;
using System.Text;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Web;
using System.Web;

using SelleZo.Sequence.Flowtime.Services;
using SelleZo.Sequence.Flowtime.Services.Utility;
using SelleZo.Sequence.HotOperations.Operations;
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Views.Query;

using SelleZo.Sequence.UI.Commands;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Flowtime.Services.Views;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.ServiceModel.WebViews;
using SelleZo.Sequence.Flowtime.Services.Views.Export;
using SelleZo.Sequence.ServiceModel.Security;

namespace SelleZo.Sequence.HotOperations.Services
{
    /// <summary>
    /// Hot cases service
    /// </summary>
    public class HotCasesService : HotOperationService, IHotCasesService, IGridService
    {
        /// <summary>
        /// Solution the current call works on; it is Guid.Empty until a call sets it, and
        /// WorkflowSpace is recomputed from it on every read.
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
        public ViewResponse GetData(HotCasesViewRequest request)
        {
            // An empty solution id yields a null response instead of a query, because nothing can
            // be scoped or resolved without a solution.
            if (request.SolutionId == Guid.Empty)
            {
                return null;
            }
            // Set before the view service is built, so that WorkflowSpace and column loading see
            // this solution.
            SolutionId = request.SolutionId;
            AddDefualtFilterToRequest(request);
            return new HotCasesViewService(this, request).GetData();
        }

        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(HotCasesByTeamViewRequest request)
        {
            // Stays null unless a team is given and page 1 is requested, so later pages and
            // requests without a team carry no metadata.
            TeamCasesMetadata metadata = null;
            if (request.TeamId != 0)
            {
                // Assigning a new expression discards any filter the client sent, which leaves
                // only the team condition plus the defaults added below.
                request.FilterExpression = new FilterExpression(); //first we need to override the default filtering
                request.FilterExpression.AddCondition("CaseTeamId", ConditionOperator.Equal, request.TeamId);

                AddDefualtFilterToRequest(request);

                // Team totals are computed only on page 1, so paging through results does not read
                // the group metadata again.
                if (request.PageNum == 1)
                {
                    ResourceGroupMetadata groupMetadata = HotOperationRuntime.GetResourceGroupMetadata(request.SolutionId, request.TeamId);
                    // CaseCapacity is the number of cases that fit into the period. For example,
                    // 160 PeriodHours with a CaseBaseEffort of 8 gives 20. A null or zero effort
                    // fails the > 0 test and gives 0 instead of dividing by zero.
                    metadata = new TeamCasesMetadata
                        {
                            CaseBaseEffort = groupMetadata.CaseBaseEffort,
                            PeriodCost = groupMetadata.MonthlyCost,
                            PeriodHours = groupMetadata.PeriodHours,
                            CaseCapacity = groupMetadata.CaseBaseEffort > 0 ? (decimal)groupMetadata.PeriodHours / groupMetadata.CaseBaseEffort.Value : 0,
                            RemainingPeriodHours = groupMetadata.RemainingPeriodHours,
                            CountOfCases = groupMetadata.CountOfCases,
                            CostPerPerson = groupMetadata.CostPerPerson,
                            SumOfCasesEffort = groupMetadata.SumOfCasesEffort
                        };
                }
            }
            // Reuses the plain overload for the solution check, filtering and querying. The cast
            // relies on the response being the HotCasesViewResponse that HotCasesViewService
            // creates in CreateDataResponse.
            var response = (HotCasesViewResponse)GetData((HotCasesViewRequest)request);
            response.Metadata = metadata;
            return response;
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
            return new HotCasesViewService(this, request).GetColumnValues(columnName);
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReallocateTasks(Guid solutionId, IEnumerable<TaskAllocation> taskAllocation, int allocateTo)
        {
            try
            {
                // ToList forces the executor's sequence inside the try, so errors raised while
                // results are enumerated are caught here and turned into the 400 response.
                List<TaskActionResult> result = HotOperationRuntime.GetExecutor(solutionId).ReallocateTasks(taskAllocation, allocateTo).ToList();

                // The requested task ids are passed along with the results to build the multi-item
                // command result.
                return GetMultipleItemsCommandResult(result, taskAllocation.Select(t => t.TaskId));
            }
            catch
            {
                // Any failure marks the response as Bad Request with a localized message; the bare
                // throw then rethrows the original exception with its stack trace intact.
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ReallocateCases(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases, int allocateTo)
        {
            try
            {
                // Same pattern as ReallocateTasks, with the operations-manager group id passed
                // through to the executor and the case ids used to build the result.
                List<CaseActionResult> result = HotOperationRuntime.GetExecutor(solutionId).ReallocateCases(opsManagerGroupId, cases, allocateTo).ToList();

                return GetMultipleItemsCommandResult(result, cases);
            }
            catch
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public override ToolBar GetToolBar(string id)
        {
            try
            {
                // Errors are written to the event log and rethrown unchanged, so callers still see
                // the failure.
                return base.GetToolBar(id);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns(Guid solutionId)
        {
            // Sets the solution first, so that column loading, through OnMetaDataLoadColumns, can
            // find its WorkflowSpace.
            SolutionId = solutionId;
            return Columns;
        }

        protected override void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
        {
            // The base arguments stand unless a WorkflowSpace resolves; in that case they are
            // replaced by an array that holds only that space.
            base.OnMetaDataLoadColumns(e);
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
                // Unlike GetColumns(Guid), this overload leaves SolutionId as it is, so the column
                // arguments depend on whatever solution an earlier call set.
                return Columns;
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(ex.Message, ex);
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult ChangeProperties(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases, Dictionary<string, object> properties)
        {
            try
            {
                // Iterates over a snapshot of the keys because values are reassigned inside the
                // loop, and that would invalidate an enumerator over the live key collection. The
                // caller's dictionary is changed in place.
                foreach (string propertyName in properties.Keys.ToList())
                {
                    DateTime dateTimePropertyValue;
                    // Only values that look like JSON data-contract dates and parse successfully
                    // are converted from the current user's time to engine time. Every other value
                    // is passed on untouched.
                    if (DataContractJsonUtil.CanConvertToDateTime(properties[propertyName]) && 
                        DataContractJsonUtil.TryDataContractDateTimeParse(properties[propertyName], out dateTimePropertyValue))
                    {
                        properties[propertyName] = WorkflowRuntime.Engine.CurrentUserTimeToEngineTime(dateTimePropertyValue);
                    }
                }
                IHotOperationExecutor executor = HotOperationRuntime.GetExecutor(solutionId);
                // The executor receives the converted property bag, and the case ids are reused to
                // build the per-item result.
                return GetMultipleItemsCommandResult(executor.UpdateCases(opsManagerGroupId, cases, properties), cases);
            }
            catch
            {
                WebOperationContext.Current.OutgoingResponse.StatusCode = System.Net.HttpStatusCode.BadRequest;
                WebOperationContext.Current.OutgoingResponse.StatusDescription = this.ResourceManager.GetString("OperationCouldNotBeCompleted");
                throw;
            }
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult MarkCasesAsImportant(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases)
        {
            var properties = new Dictionary<string, object>();
            // Goes through ChangeProperties, so the same executor call and error handling apply; a
            // bool value passes through the date conversion unchanged.
            properties.Add("scmCaseImportance", true);
            return this.ChangeProperties(solutionId, opsManagerGroupId, cases, properties);
        }

        [XsrfTokenOperationBehavior]
        public MultipleItemsCommandResult UnMarkCasesAsImportant(Guid solutionId, int opsManagerGroupId, IEnumerable<long> cases)
        {
            var properties = new Dictionary<string, object>();
            // Mirror of MarkCasesAsImportant, writing false to the same property.
            properties.Add("scmCaseImportance", false);
            return this.ChangeProperties(solutionId, opsManagerGroupId, cases, properties);
        }

        public Stream ExportToExcel(Stream data)
        {
            Guid solutionId;
            // The solution id comes from the query string; if it is missing or can't be parsed,
            // SolutionId keeps its current value.
            if (GuidUtil.TryParse(HttpContext.Current.Request.QueryString["solutionId"], out solutionId))
            {
                SolutionId = solutionId;
            }

            // Hands this service and the posted stream to the export helper, typed for
            // HotCasesViewRequest.
            return ExcelExport.DownloadExcelFile<HotCasesViewRequest>(this, data);
        }

        #region private
        private WorkflowSpace GetWorkflowSpace(Guid solutionId)
        {
            Solution solution;
            // Returns null for an empty id, an unknown solution or a solution without a master
            // workflow. The checks short-circuit, so each step runs only when the earlier ones
            // succeed.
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
            // A request of any other type gets null rather than an exception.
            var typedRequest = request as HotCasesViewRequest;
            if (typedRequest == null)
            {
                return null;
            }
            return this.GetData(typedRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            // Returns base.Columns directly, without the logging wrapper of the public GetColumns.
            return base.Columns;
        }
        #endregion
    }
}
