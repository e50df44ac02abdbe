/*
 * Renders the administration dashboard for one workflow space, identified by the WorkflowSpaceId
 * query-string value. The space is looked up once and cached in a field, and both the access check
 * and the pre-render step share it. If the space cannot be found, pre-render redirects to the main
 * dashboard. Otherwise it binds up to ten open-instance counts and shows the permission actions
 * that fit the space's authorization mode. It fills localized captions only on the first request,
 * and on every request it sets which links are enabled and emits the workflow ids as client-side
 * script variables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using System.Web.UI;
using SelleZo.Sequence.Utility;
using System.Linq;
using SelleZo.Sequence.Design.Security.AccessControl;
using System.Web;
using SelleZo.Sequence.Monitoring;
using System.Web.UI.WebControls;
using Telerik.Web.UI;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Studio.Utility;
using SelleZo.Sequence.Design.Web.UI;
using System.Text;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Web.Security;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Studio.Administration
{
    public partial class WorkflowSpaceDashboard : AdministrationSecuredPage
    {
        #region Private members

        /// <summary>
        /// Lazily filled cache behind the WorkflowSpace property, shared by IsAccessAllowed and
        /// OnPreRender within one request.
        /// </summary>
        private WorkflowSpace workflowSpace;

        #endregion

        #region Protected members

        /// <summary>
        /// The workflow space id from the querystring.
        /// </summary>
        protected Guid WorkflowSpaceId
        {
            get
            {
                // The success flag of TryParse is ignored, so a missing or malformed id is not
                // rejected here; it only surfaces when the space lookup finds nothing.
                Guid id;
                GuidUtil.TryParse(Request.QueryString["WorkflowSpaceId"], out id);
                return id;
            }
        }

        /// <summary>
        /// Gets the current <see cref="WorkflowSpace"/>.
        /// </summary>
        protected WorkflowSpace WorkflowSpace
        {
            get
            {
                // The lookup is repeated on each access while the field is still null, so a space
                // that does not exist is queried again on every use.
                if (workflowSpace == null)
                    Engine.GetService<IWorkflowDefinitionService>().TryGetWorkflowSpace(WorkflowSpaceId, out workflowSpace);

                return workflowSpace;
            }
        }

        #endregion

        protected override bool IsAccessAllowed()
        {
            // Reading WorkflowSpace here fills the cache that OnPreRender reuses later in the same
            // request.
            return HasDesignTimePermissions(this.WorkflowSpace, WorkflowDesignTimeAuthorizedActions.View);
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // If the workflow space is not null, go on
            if (this.WorkflowSpace != null)
            {
                // Generates the Workflow Template list
                mainTable.Style.Add("direction", this.Direction);
                mainTable.Attributes.Add("class", CurrentUser.CurrentUserInfo.Ltr ? "dashboard-left-alignment" : "dashboard-right-alignment");
                ParameterList param = new ParameterList();
                param.Add("TWFGUID", DbType.Guid, this.WorkflowSpaceId);
                // Take(10) limits the list to at most ten entries; each entry is bound as a
                // name/count pair in OnWorkflowTemplateItemDataBound.
                workflowTemplateList.DataSource = Engine.GetService<IAdministrationServiceEx>().GetOpenInstancesCount(this.WorkflowSpaceId).Take(10);
                workflowTemplateList.DataBind();

                // Organization-based spaces show the manage-permission and convert-to-role-based
                // actions, and role-based spaces show the access-permission action; any other mode
                // hides all three.
                var mode = this.WorkflowSpace.Authorization.AuthorizationMode;
                this.managePermissionAction.Visible = mode == WorkflowSpaceAuthorizationMode.OrganizationBased;
                this.manageAccessPermissionAction.Visible = mode == WorkflowSpaceAuthorizationMode.RoleBased;
                this.convertToRoleBasedPermissionsAction.Visible = mode == WorkflowSpaceAuthorizationMode.OrganizationBased;

                // Captions are assigned only on the first request, so on postbacks these controls
                // must keep their text between requests.
                if (!IsPostBack)
                {
                    this.errorHandlingLink.Text = RsText.HandleRunningProcesses;
                    this.errorHandlingLink.OnClientClick = "openWizardWindow(\"Modules/WfDebug/ErrorHandling.aspx?workflowSpaceId=" + this.WorkflowSpaceId + "\",1020,800,'ErrorHandler'); return false;";
                    // The name is HTML-encoded because label text is written to the page as
                    // markup.
                    this.spaceNameLabel.Text = AntiXss.HtmlEncode(this.WorkflowSpace.Name);
                    this.spaceNameLabel.ToolTip = this.WorkflowSpace.Name;
                    this.dashboardLabel.Text = " " + RsText.Dashboard;
                    this.activeVersionLabel.Text = string.Format("{0}: {1}", RsText.ActiveVersion, AntiXss.HtmlEncode(this.WorkflowSpace.ActiveWorkflow.Name));
                    User user = Engine.GetService<IObsService>().GetUserByUserId(this.WorkflowSpace.ActiveWorkflow.UpdatedById);
                    // An updater that cannot be found gives an empty name instead of an error.
                    this.updatedByLabel.Text = string.Format("{0}: {1}", RsText.UpdatedBy, user == null ? string.Empty : HttpUtility.HtmlEncode(user.DisplayName));
                    this.lastUpdatedLabel.Text = string.Format("{0}: {1}", RsText.UpdatedAt, this.WorkflowSpace.ActiveWorkflow.UpdatedAt.ToShortDateString());
                    this.IdLabel.Text = string.Format("{0}: {1}", RsText.Id, this.WorkflowSpace.Id.ToString());
                    this.CreatedAtLabel.Text = string.Format("{0}: {1}", RsText.CreatedAt, this.WorkflowSpace.ActiveWorkflow.CreatedAt.ToShortDateString());
                    
                    this.averageWorkflowDurationTitle.Text = RsText.AVGWorkflowDuration;
                    this.NumerOfInstancesLabel.Text = RsText.NumberOfInstancesPerMonth;
                    this.workflowVersionsLabel.Text = RsText.WorkflowVersions;
                    this.openInstancesByIntervalTitle.Text = RsText.OpenInstancesByInterval;
                    // The header label sits inside the list view, so it is looked up there after
                    // DataBind above.
                    this.workflowTemplateList.FindControl<Label>("templateTitleLabel").Text = RsText.Name;
                    this.managePermissionLink.Text = RsText.ManageAccessPermissionsDashboard;
                    this.manageAccessPermissionLink.Text = RsText.ManageAccessPermissions;
                    this.manageAccessDesigntimePermissionLink.Text = RsText.ManageAccessDesigntimePermissions;
                    this.convertToRoleBasedPermissionsLink.Text = RsText.ConvertToRoleBasedPermissions;
                }

                // These two calls run on postbacks too, so link permissions and script variables
                // are refreshed on every request.
                SetPermittedLinks();
                RegisterJavaScriptVariable();
            }
            else
            {
                Response.Redirect(ResolveUrl("~/Administration/MainDashboard.aspx"));
            }
        }

        protected void RegisterJavaScriptVariable()
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Produces two global script variables, for example var workflowId = "…"; var
            // workflowSpaceId = "…"; for use by client-side code.
            stringBuilder.AppendFormat(@"var workflowId = ""{0}"";", this.WorkflowSpace.ActiveWorkflow.Id);
            stringBuilder.AppendFormat(@"var workflowSpaceId = ""{0}"";", this.WorkflowSpaceId);

            // The page type together with the key identifies this block, and the final true tells
            // ASP.NET to wrap the text in script tags.
            this.ClientScript.RegisterClientScriptBlock(this.GetType(), "initJSVariables", stringBuilder.ToString(), true);
        }

        /// <summary>
        /// Sets the workflow template item data bound with the appropriate values
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Web.UI.WebControls.ListViewItemEventArgs"/> instance containing the event data.</param>
        protected void OnWorkflowTemplateItemDataBound(object sender, ListViewItemEventArgs e)
        {
            // Header, separator and empty-data items are skipped, and only data rows carry a data
            // item to unpack.
            if (e.Item.ItemType == ListViewItemType.DataItem)
            {
                ListViewDataItem item = e.Item as ListViewDataItem;
                Label templateLabel = e.Item.FindControl<Label>("templateLabel");
                Label countLabel = e.Item.FindControl<Label>("countLabel");

                // Each row is a name/count pair from the open-instance query, e.g. ("Invoice", 12)
                // shows "Invoice" and "12".
                KeyValuePair<string, int> rowData = (KeyValuePair<string, int>)item.DataItem;
                templateLabel.Text = AntiXss.HtmlEncode(rowData.Key);
                countLabel.Text = rowData.Value.ToString();
            }
        }

        /// <summary>
        /// Sets the permitted links.
        /// </summary>
        private void SetPermittedLinks()
        {
            // Links are disabled rather than hidden, and visibility is set separately by
            // authorization mode in OnPreRender.
            this.errorHandlingLink.Enabled = IsAdminOrDeveloper();
            this.managePermissionLink.Enabled = IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions);
            this.manageAccessPermissionLink.Enabled = IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions);
            this.manageAccessDesigntimePermissionLink.Enabled = IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.SetDesignTimePermissions);
            // Converting requires both View and Edit design-time rights on the space.
            this.convertToRoleBasedPermissionsLink.Enabled = IsValidPermissionActions(WorkflowDesignTimeAuthorizedActions.View, WorkflowDesignTimeAuthorizedActions.Edit);
        }

        private bool IsValidPermissionActions(params AuthorizedActionQualifiedName[] actions)
        {
            var service = this.Engine.GetServiceWithCheck<IWorkflowDesignService>();
            // All returns true only when every listed action passes, and a call with no actions at
            // all returns true.
            return actions.All(permissionAction =>
                 service.CheckDesignTimePermissions(this.WorkflowSpace, permissionAction));
        }
    }
}
