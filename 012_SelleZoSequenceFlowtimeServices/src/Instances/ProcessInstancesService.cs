/*
 * Serves the process instances grid and its commands for one workflow space: view data, column
 * values, quick search fields, columns, delete and abort, start permission and Excel export. Data
 * requests get the default filter applied and are answered by a ProcessInstancesViewService built
 * per call around this service. The workflow space id is instance state: GetColumns and
 * ExportToExcel set it, and the WorkflowSpace property resolves it anew on each read for column
 * metadata. Start permission follows the space's authorization mode, checking either organization
 * permissions with delegation rights or role-based access.
 */
namespace SelleZo.Sequence.Flowtime.Services.Instances
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Flowtime.Services.Commands;
    using SelleZo.Sequence.Flowtime.Services.Utility;
    using SelleZo.Sequence.Flowtime.Services.Views;
    using SelleZo.Sequence.Flowtime.Services.Views.Export;
    using SelleZo.Sequence.Flowtime.Services.Views.Instances;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Security.AccessControl;
    using SelleZo.Sequence.ServiceModel.Security;
    using SelleZo.Sequence.Utility;
    using Guard = SelleZo.Sequence.Flowtime.Services.Utility.Guard;

    /// <summary>
    /// Represents the Flowtime process instances service.
    /// </summary>
    public class ProcessInstancesService : FilterableService, IProcessInstancesService, IGridService
    {
        /// <summary>
        /// Gets or sets the workflow space identifier.
        /// </summary>
        /// <value>The workflow space identifier.</value>
        protected Guid WorkflowSpaceId { get; set; }

        /// <summary>
        /// Gets the workflow space.
        /// </summary>
        /// <value>The workflow space.</value>
        protected WorkflowSpace WorkflowSpace
        {
            get
            {
                // Resolved on each read; null when WorkflowSpaceId is empty or names no known
                // space.
                return this.GetWorkflowSpace(this.WorkflowSpaceId);
            }
        }

        /// <summary>
        /// Gets the workflow execution service.
        /// </summary>
        /// <value>The workflow execution service.</value>
        private IWorkflowExecutionService WorkflowExecutionService
        {
            get
            {
                // Looked up from the engine on each access rather than cached.
                return WorkflowRuntime.Engine.GetService<IWorkflowExecutionService>();
            }
        }

        /// <summary>
        /// Gets the workflow definition service.
        /// </summary>
        /// <value>The workflow definition service.</value>
        private IWorkflowDefinitionService WorkflowDefinitionService
        {
            get
            {
                return WorkflowRuntime.Engine.GetService<IWorkflowDefinitionService>();
            }
        }

        #region IProcessInstancesService Members

        /// <summary>
        /// Gets the process instances view response.
        /// </summary>
        /// <param name="request">Instances view request.</param>
        /// <returns>Instances view response.</returns>
        [XsrfTokenOperationBehavior]
        public ViewResponse GetData(ProcessInstancesViewRequest request)
        {
            // The default filter is applied to the request before the view service reads it.
            this.AddDefualtFilterToRequest(request);
            ProcessInstancesViewService service = new ProcessInstancesViewService(this, request);
            return service.GetData();
        }

        /// <summary>
        /// Gets the column values.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        /// <param name="request">The request.</param>
        /// <returns>Column values collection.</returns>
        [XsrfTokenOperationBehavior]
        public List<object> GetColumnValues(string columnName, ProcessInstancesViewRequest request)
        {
            this.AddDefualtFilterToRequest(request);
            ProcessInstancesViewService service = new ProcessInstancesViewService(this, request);
            return service.GetColumnValues(columnName);
        }

        /// <summary>
        /// Gets the quick search fields.
        /// </summary>
        /// <param name="workflowSpaceId">The workflow space id.</param>
        /// <returns>Quick search view fields.</returns>
        [XsrfTokenOperationBehavior]
        public ViewField[] GetQuickSearchFields(Guid workflowSpaceId)
        {
            List<ViewField> result = new List<ViewField>();

            WorkflowSpace workflowSpace;
            // An empty id or an unknown space leaves the list empty, so callers get an empty
            // array, not null.
            if (workflowSpaceId != Guid.Empty && Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
            {
                foreach (var field in workflowSpace.QuickSearchFields)
                {
                    // Each quick search field becomes a view field named by its FieldValue text,
                    // typed by converting its database field type, and given its configured
                    // caption.
                    result.Add(new ViewField(field.FieldValue.ToString(), DbTypeConvertor.ToType(field.FieldType)) { Caption = field.Caption });
                }
            }

            return result.ToArray();
        }

        #endregion

        /// <summary>
        /// Gets the columns.
        /// </summary>
        /// <param name="workflowSpaceId">The workflow space identifier.</param>
        /// <returns>Process instances view columns</returns>
        [XsrfTokenOperationBehavior]
        public ViewColumnsCollection GetColumns(Guid workflowSpaceId)
        {
            // Stored on the instance so that later reads of WorkflowSpace, including the one in
            // OnMetaDataLoadColumns, resolve to this space.
            this.WorkflowSpaceId = workflowSpaceId;
            return this.Columns;
        }

        /// <summary>
        /// Called when metadata factory loads columns
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMetaDataLoadColumns(RetrieveColumnsArgumentsEventArgs e)
        {
            base.OnMetaDataLoadColumns(e);
            // Column arguments carry the space only when it resolves; otherwise the arguments are
            // left as the base set them.
            if (this.WorkflowSpace != null)
            {
                e.ColumnsArguments = new object[] { this.WorkflowSpace };
            }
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
            Guard.ArgumentNotNullOrEmpty("workflowInstanceId", workflowInstanceId);

            try
            {
                WorkflowInstanceDeleteResult result = this.WorkflowExecutionService.DeleteWorkflowInstance(workflowInstanceId);

                // A cancelled delete is reported as the engine returns it: the first argument is
                // the cancelled flag and the second is its reason.
                return new CommandResult(result.Cancelled, result.CancelReason);
            }
            catch (Exception e)
            {
                // Any exception is turned into a cancelled result that carries the exception
                // message, so the caller gets a result rather than a fault.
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
                // Reports the same way as Delete: the engine's cancel flag and reason pass
                // through, and any exception becomes a cancelled result with its message.
                WorkflowInstanceAbortResult result = this.WorkflowExecutionService.AbortWorkflowInstance(workflowInstanceId);

                return new CommandResult(result.Cancelled, result.CancelReason);
            }
            catch (Exception e)
            {
                return new CommandResult(true, e.Message);
            }
        }
        #endregion

        /// <summary>
        /// Get Workflow Space Name
        /// </summary>
        /// <returns>Workflow Space Name</returns>
        [XsrfTokenOperationBehavior]
        public string GetWorkspaceName(Guid workflowSpaceId)
        {
            WorkflowSpace workflowSpace;
            if (workflowSpaceId != Guid.Empty && this.WorkflowDefinitionService.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
            {
                return workflowSpace.Alias;
            }

            // An empty id or an unknown space gives an empty string rather than null.
            return string.Empty;
        }

        /// <summary>
        /// Indicates if specifis workflow can be started using UI
        /// </summary>
        /// <param name="workflowSpaceId">Workflow Space Identifier</param>
        /// <returns>True if Specified Workflow Space can be started manually</returns>
        [XsrfTokenOperationBehavior]
        public bool CanStartWorkflow(Guid workflowSpaceId)
        {
            WorkflowSpace workflowSpace;
            if (workflowSpaceId != Guid.Empty && this.WorkflowDefinitionService.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
            {
                // Organization-based spaces check workflow permissions and delegation; every other
                // mode falls through to the role-based check.
                if (workflowSpace.Authorization.AuthorizationMode == WorkflowSpaceAuthorizationMode.OrganizationBased)
                {
                    return this.CheckOrganizationBasedCanStartAceess(workflowSpace);
                }

                return this.CheckRoleBasedCanStartAceess(workflowSpace);
            }

            // A space with an empty id or an unknown id cannot be started.
            return false;
        }

        #region Export To Excel
        /// <summary>
        /// Gets the excel file
        /// </summary>
        /// <param name="data">
        /// Info about fields, order, filter...
        /// </param>
        /// <returns>
        /// The generated file stream
        /// </returns>
        public System.IO.Stream ExportToExcel(System.IO.Stream data)
        {
            Guid workflowSpaceIdVar;

            // The space id comes from the query string; if it is absent or not a valid guid,
            // WorkflowSpaceId keeps its current value, which is Guid.Empty on a new instance.
            if (GuidUtil.TryParse(System.Web.HttpContext.Current.Request.QueryString["workflowSpaceId"], out workflowSpaceIdVar))
            {
                this.WorkflowSpaceId = workflowSpaceIdVar;
            }

            // This service and the posted stream go to the generic export, typed by
            // ProcessInstancesViewRequest.
            return ExcelExport.DownloadExcelFile<ProcessInstancesViewRequest>(this, data);
        }
        #endregion
        #region IGridService Members
        ViewResponse IGridService.GetData(ListViewRequest request)
        {
            ProcessInstancesViewRequest castedRequest = request as ProcessInstancesViewRequest;

            // Requests of any other ListViewRequest type get null rather than an error.
            if (castedRequest == null)
            {
                return null;
            }

            return this.GetData(castedRequest);
        }

        ViewColumnsCollection IGridService.GetColumns()
        {
            // Returns the columns for whatever WorkflowSpaceId was last set on this instance.
            return this.Columns;
        }
        #endregion

        private ActivityPermissionAccess GetOrganizationBasedPermissionAccess(WorkflowSpace workflowSpace)
        {
            // Starts at None, so a request without a current user gets no permission.
            ActivityPermissionAccess permissionAccess = ActivityPermissionAccess.None;
            AuthenticatedUser user = Engine.GetCurrentUser();
            if (user != null)
            {
                // Permission is read for the user against the id of the space's active workflow.
                permissionAccess = Engine.GetService<IAuthorizationService>().GetWorkflowPermission(user.UserId, workflowSpace.ActiveWorkflow.Id);

                bool inDelegationMode;
                DelegationRights delegationRights = this.GetDelegationRights(user, workflowSpace.Id, out inDelegationMode);
                // A delegate keeps the permission only with AllowProcessAndInstance rights; any
                // other rights, including None, reset it to None. A user who is not a delegate
                // keeps the permission unchanged.
                if (inDelegationMode && delegationRights != DelegationRights.AllowProcessAndInstance)
                {
                    permissionAccess = ActivityPermissionAccess.None;
                }
            }

            return permissionAccess;
        }

        private bool CheckOrganizationBasedCanStartAceess(WorkflowSpace ws)
        {
            // Greater than Read follows the enum's numeric order, so Read alone is not enough; the
            // workflow's UI extension must also allow instantiation.
            if (this.GetOrganizationBasedPermissionAccess(ws) > ActivityPermissionAccess.Read && ws.ActiveWorkflow.Extensions.Find<WorkflowUIExtension>().CanBeInstantiated)
            {
                // At least one activity that follows the start activity must allow a manual start.
                return ws.ActiveWorkflow.StartActivity.TargetActivities.FirstOrDefault(act => WfUtil.CanActivityStartWorkflowManually(act)) != null;
            }

            return false;
        }

        private bool CheckRoleBasedCanStartAceess(WorkflowSpace ws)
        {
            ResourceAuthorizationManager authorizationManager = Engine.GetService<IAccessControlService>().GetWorkflowAuthorizationManager();
            // The && short-circuits, so the access check runs only when the workflow can be
            // instantiated.
            return ws.ActiveWorkflow.Extensions.Find<WorkflowUIExtension>().CanBeInstantiated
                && authorizationManager.CheckAccess(WorkflowRuntimeAuthorizedActions.StartInstance, new ResourceAuthorizationContext(ws, Engine.GetCurrentUser()));
        }

        private DelegationRights GetDelegationRights(AuthenticatedUser user, Guid workflowSpaceId, out bool inDelegationMode)
        {
            inDelegationMode = false;
            // The out flag is true only for a delegate user; other users get DelegationRights.None
            // and no service call is made.
            if (user != null && user.IsDelegate)
            {
                inDelegationMode = true;
                return Engine.GetServiceWithCheck<IDelegationService>().GetDelegationRights(user, workflowSpaceId);
            }

            return DelegationRights.None;
        }

        private WorkflowSpace GetWorkflowSpace(Guid id)
        {
            WorkflowSpace workflowSpace;
            // Same lookup as GetWorkspaceName and CanStartWorkflow: an empty id is rejected before
            // the service is asked.
            if (id != Guid.Empty && this.WorkflowDefinitionService.TryGetWorkflowSpace(id, out workflowSpace))
            {
                return workflowSpace;
            }

            return null;
        }
    }
}
