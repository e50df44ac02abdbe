/*
 * Renders the dashboard for one workflow version, identified by the WorkflowId query-string value.
 * The Workflow property loads the workflow through IWorkflowDefinitionService and caches it, and
 * every other member reads it from there. IsAccessAllowed admits only callers with design-time
 * View permission on that workflow. OnPreRender sets the layout and permission panels and, on
 * first load only, fills the captions, update details and instance counts. It then enables each
 * action link according to the caller's design-time permissions and emits the client variables.
 */
#pragma warning disable 1591

namespace SelleZo.Sequence.Studio.Administration
{
    using System;
    using System.Text;
    using Sequence.Administration;
    using Sequence.Administration.Queries;
    using Sequence.Data;
    using Sequence.Runtime;
    using Sequence.Security;
    using Sequence.Security.AccessControl;
    using Sequence.Utility;
    using Sequence.Design.Web.UI.Administration;
    using Sequence.Design.Web.UI.Security;
    using Sequence.Web.Security;
    using Sequence.Web.Extensions;
    using Sequence.Design.Security.AccessControl;
    using SelleZo.Sequence.Obs;
    using SelleZo.Sequence.Globalization;
    using SelleZo.Sequence.Studio.Resources;

    public partial class WorkflowDashboard : AdministrationSecuredPage
    {
        private Workflow workflow;

        /// <summary>
        /// Parsed again from the query string on each access; the success result of TryParse is
        /// discarded.
        /// </summary>
        protected Guid WorkflowId
        {
            get
            {
                Guid result;
                GuidUtil.TryParse(this.Request.QueryString["WorkflowId"], out result);
                return result;
            }
        }

        protected Workflow Workflow
        {
            get
            {
                // Only a null field triggers the lookup, so a workflow that cannot be found is
                // requested again on each access.
                if (this.workflow == null)
                {
                    var definitionService = this.Engine.GetService<IWorkflowDefinitionService>();
                    definitionService.TryGetWorkflow(this.WorkflowId, out this.workflow);
                }

                return this.workflow;
            }
        }

        /// <summary>
        /// Requires design-time View permission on the workflow loaded from the query-string id.
        /// </summary>
        protected override bool IsAccessAllowed()
        {
            return this.HasDesignTimePermissions(this.Workflow, WorkflowDesignTimeAuthorizedActions.View);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.mainTable.Style.Add("direction", this.Direction);
            this.mainTable.Attributes.Add("class", CurrentUser.CurrentUserInfo.Ltr ? "dashboard-left-alignment" : "dashboard-right-alignment");

            // The space's authorization mode decides which permission panel shows; any mode other
            // than the two compared leaves both panels hidden.
            var authorizationMode = this.Workflow.Space.Authorization.AuthorizationMode;
            this.managePermissionAction.Visible = (authorizationMode == WorkflowSpaceAuthorizationMode.OrganizationBased);
            this.manageAccessPermissionAction.Visible = (authorizationMode == WorkflowSpaceAuthorizationMode.RoleBased);

            if (!this.IsPostBack)
            {
                // The label renders Text as markup, so the name is encoded there; the tooltip gets
                // the raw name.
                this.workflowNameLabel.Text = AntiXss.HtmlEncode(this.Workflow.Name);
                this.workflowNameLabel.ToolTip = this.Workflow.Name;
                this.versionDashboardLabel.Text = " " + RsText.VersionDashboard;
                this.commonTasksLabel.Text = RsText.CommonTasks;
                this.quickViewLabel.Text = RsText.QuickView;
                this.averageWorkflowDurationTitle.Text = RsText.AVGWorkflowDuration;
                this.averageTaskDurationTitle.Text = RsText.AVGTaskDuration;

                this.NumerOfInstancesLabel.Text = RsText.NumberOfInstancesPerMonth;
                this.errorHandlingLink.Text = RsText.HandleRunningProcesses;
                this.exportWorkflowLink.Text = RsText.ExportWorkflow;
                this.attachObjectLink.Text = RsText.AttachObject;
                this.managePermissionLink.Text = RsText.ManagePermissions;
                this.manageAccessPermissionLink.Text = RsText.ManageAccessPermissions;
                this.deleteProcessLink.Text = RsText.DeleteProcess;
                this.viewHistoryLink.Text = RsText.ViewHistory;
                this.manageBusinessRulesLink.Text = RsText.ManageBusinessRules;                
                this.openDebuggerLink.Text = RsText.OpenDebugger;
                // The update date is formatted with the current culture's short date pattern.
                this.versionLastUpdateOnLabel.Text = string.Format(RsText.VersionLastUpdateOn, this.Workflow.UpdatedAt.ToShortDateString());
                // The user lookup can return null; in that case the caption is built with an empty
                // name instead of dereferencing it.
                User user = this.Engine.GetService<IObsService>().GetUserByUserId(this.Workflow.UpdatedById);
                this.versionLastUpdateByLabel.Text = string.Format(RsText.VersionLastUpdatedBy, user != null ? Page.Server.HtmlEncode(user.DisplayName) : string.Empty);
                this.activeLabel.Text = this.Workflow.IsActive ? RsText.Active : RsText.NonActive;
                this.IdLabel.Text = string.Format("{0}: {1}", RsText.Id, this.Workflow.Id.ToString());

                var administration = this.Engine.GetService<IAdministrationServiceEx>();

                // The using block disposes the reader. Only the first row is read, and if there is
                // no row the three instance labels keep their markup text.
                using (var reader = administration.GetWorkflowVersionDetails(this.WorkflowId))
                {
                    if (reader.Read())
                    {                        
                        totalInstancesNumberLabel.Text = string.Format(RsText.TotalNumberOfInstances, reader["TotalInstances"]);
                        openInstancesNumberLabel.Text = string.Format(RsText.TotalNumberOfOpenInstances, reader["OpenInstances"]);                        
                        // The last-creation time may be null, in which case the date part of the
                        // caption is empty.
                        DateTime? createLastInstanceAt = reader.Get<DateTime?>("CreateLastInstanceAt");
                        this.LastInstnaceCreatedLabel.Text = string.Format(RsText.LastInstanceCreatedOn, createLastInstanceAt.HasValue ? createLastInstanceAt.Value.ToShortDateString() : string.Empty);
                    }
                }
            }

            // Link enabling and the client variables run on every request, postbacks included, so
            // enabled state is recomputed each time.
            this.SetPermittedLinks();
            this.RegisterJavaScriptVariable();
        }

        protected void RegisterJavaScriptVariable()
		{
            StringBuilder javaScriptBuilder = new StringBuilder();
            // workflowId is the parsed query-string value and spaceId comes from the loaded
            // workflow's space; both are emitted as quoted global variables.
            javaScriptBuilder.AppendFormat("var workflowId = \"{0}\";", this.WorkflowId);
            javaScriptBuilder.AppendFormat("var spaceId = \"{0}\";", this.Workflow.Space.Id);
            this.ClientScript.RegisterClientScriptBlock(this.GetType(), "initJSVariablea", javaScriptBuilder.ToString(), true);
		}

        /// <summary>
        /// Links the caller lacks permission for are disabled rather than hidden, and each check
        /// makes its own call to the design service.
        /// </summary>
        private void SetPermittedLinks()
        {
            // Handling running processes depends on an admin-or-developer check rather than on a
            // workflow permission.
            this.errorHandlingLink.Enabled = this.IsAdminOrDeveloper();
            this.managePermissionLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions);
            this.manageAccessPermissionLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions);
            this.manageBusinessRulesLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.View);
            this.attachObjectLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.ManageAttachedObjects);
            this.viewHistoryLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.View);           
            // Export passes both View and ManageVersions in one call; CheckDesignTimePermissions
            // decides how the two combine.
            this.exportWorkflowLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.View, WorkflowDesignTimeAuthorizedActions.ManageVersions);
            this.deleteProcessLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.Edit);
            this.openDebuggerLink.Enabled = this.IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.View);           
        }

        /// <summary>
        /// Resolves the design service on each call and checks the given actions against the
        /// current workflow.
        /// </summary>
        private bool IsValidPermissionActions(params AuthorizedActionQualifiedName[] permissionActions)
        {
            var workflowDesignService = this.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            return workflowDesignService.CheckDesignTimePermissions(this.Workflow, permissionActions);
        }
    }
}

#pragma warning restore 1591
