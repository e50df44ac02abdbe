namespace SelleZo.Sequence.Flowtime.Services.Instances
{
    using System;
    using SelleZo.Sequence.Flowtime.Services.Utility;
    using SelleZo.Sequence.Flowtime.Services.Views;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.ServiceModel.Security;
    using System.Collections.Generic;
    using SelleZo.Sequence.Flowtime.Services.Commands;
    using SelleZo.Sequence.Flowtime.Services.Views.Instances;
    using SelleZo.Sequence.Flowtime.Services.Views.Export;

    /// <summary>
    /// Represent the service to manage user instances
    /// </summary>
    public class UserInstancesService : FilterableService, IUserInstancesService, IGridService
    {
        /// <summary>
        /// Gets the workflow execution service.
        /// </summary>
        /// <value>The workflow execution service.</value>
        private IWorkflowExecutionService WorkflowExecutionService
        {
            get
            {
                return WorkflowRuntime.Engine.GetService<IWorkflowExecutionService>();
            }
        }

        /// <summary>
        /// Get user instance data
        /// </summary>
        /// <param name="request">Instance service request</param>
        /// <returns>Service response for view</returns>
        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(InstancesViewRequest request)
        {
            this.AddDefualtFilterToRequest(request);

            UserInstancesViewService service = new UserInstancesViewService(this, request);
            return service.GetData();
        }

        /// <summary>
        /// Gets the column values.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="request">The request.</param>
        /// <returns>Column values collection.</returns>
        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, InstancesViewRequest request)
        {
            this.AddDefualtFilterToRequest(request);

            UserInstancesViewService service = new UserInstancesViewService(this, request);
            return service.GetColumnValues(columnName);
        }

        /// <summary>
        /// Gets the aggregated data, also based on authorization.
        /// </summary>
        /// <returns>Instance service response for aggregated data</returns>
        [XsrfTokenOperationBehavior]
        public ViewResponse GetAggregatedData()
        {
            // Aggregation takes no filters from the caller; it always starts from an empty
            // request.
            var request = new ViewRequest();
            UserInstancesAggregationViewService service = new UserInstancesAggregationViewService(this, request);
            return service.GetData();
        }      

        /// <summary>
        /// Gets the aggregated data by owner.
        /// </summary>
        [XsrfTokenOperationBehavior]
        public ViewResponse GetAggregatedDataByOwner()
        {
            var request = new ViewRequest();
            var service = new UserInstancesAggregationByOwnerViewService(this, request);
            return service.GetData();
        }        

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <returns>User instances view columns</returns>
        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns()
        {
            return this.Columns;
        }
        
        #region Commands

        /// <summary>
        /// Deletes the workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <returns>Command result</returns>
        [XsrfTokenOperationBehavior]
        public CommandResult Delete(long workflowInstanceId)
        {
            // The guard throws before the try, so a bad id raises an exception to the caller
            // instead of a cancelled CommandResult.
            Guard.ArgumentNotNullOrEmpty("workflowInstanceId", workflowInstanceId);

            try
            {
                WorkflowInstanceDeleteResult result = this.WorkflowExecutionService.DeleteWorkflowInstance(workflowInstanceId);

                return new CommandResult(result.Cancelled, result.CancelReason);
            }
            catch (Exception e)
            {
                // Any failure inside the execution service comes back as a cancelled result
                // carrying the exception message.
                return new CommandResult(true, e.Message);
            }
        }

        /// <summary>
        /// Abort the workflow instance.
        /// </summary>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <returns>Command result</returns>
        [XsrfTokenOperationBehavior]
        public CommandResult Abort(long workflowInstanceId)
        {
            Guard.ArgumentNotNullOrEmpty("workflowInstanceId", workflowInstanceId);

            try
            {
                WorkflowInstanceAbortResult result = this.WorkflowExecutionService.AbortWorkflowInstance(workflowInstanceId);

                return new CommandResult(result.Cancelled, result.CancelReason);
            }
            catch (Exception e)
            {
                return new CommandResult(true, e.Message);
            }
        }
        #endregion

        #region Export To Excel
        /// <summary>
        /// Gets the excel file
        /// </summary>
        /// <param name="data">
        /// Info about filds, order, filter...
        /// </param>
        /// <returns>
        /// The generated file stream
        /// </returns>
        public System.IO.Stream ExportToExcel(System.IO.Stream data)
        {
            return ExcelExport.DownloadExcelFile<InstancesViewRequest>(this, data);
        }
        #endregion

        #region IGridService Members
        /// <summary>
        /// Requests of another ListViewRequest type get null rather than an exception.
        /// </summary>
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            InstancesViewRequest castedRequest = request as InstancesViewRequest;
            if(castedRequest == null)
            {
                return null;
            }

            return this.GetData(castedRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            return this.GetColumns();
        }
        #endregion
    }
}
