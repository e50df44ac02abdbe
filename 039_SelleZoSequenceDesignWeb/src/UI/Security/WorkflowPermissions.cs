/*
 * Lists a workflow's permissions in a grid and links to the editor page for adding new ones. On
 * each load it wires the grid's WorkflowNeeded event so the grid gets the page's workflow when it
 * asks. It also rewrites the three add buttons to navigate in the browser, and the two clear
 * handlers pass their work to the grid.
 */
#region Using Directives

using System;

using System.Web;
using System.Web.UI;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.Configuration;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Common.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Configuration;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.SystemTables.WebControls;
using SelleZo.Sequence.Design.Web.UI.Dialogs;
using SelleZo.Sequence.Providers;

#endregion

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class WorkflowPermissions : BaseOrganizationBasedWorkflowPermissionsPage
	{
        protected WizardForm WizardForm;

        protected WizardTemplatedPage PermissionsGridPage;

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var permissionGrid = WizardForm.WizardPages[0].FindControl<PermissionGrid>("PermissionGridControl");
            // Event handlers are not kept between requests, so the grid's request for its workflow
            // is wired on every load.
            permissionGrid.WorkflowNeeded += this.OnWorkflowNeeded;

            var addUsersPermissionsButton = WizardForm.WizardPages[0].FindControl<LinkButton>("AddUsersPermissions");
            var addGroupsPermissionsButton = WizardForm.WizardPages[0].FindControl<LinkButton>("AddGroupsPermissions");
            var addProcessRolePermissionsButton = WizardForm.WizardPages[0].FindControl<LinkButton>("AddProcessRolePermissions");

            // For WorkflowId 42 the button goes to
            // WorkflowPermissionEditor.aspx?WorkflowId=42&EntityType=User. Returning false cancels
            // the postback, and the EntityType values match those the editor switches on.
            addUsersPermissionsButton.Attributes.Add("onclick", "window.location.href = 'WorkflowPermissionEditor.aspx?WorkflowId=" + WorkflowId + "&EntityType=User';return false;");
            addGroupsPermissionsButton.Attributes.Add("onclick", "window.location.href = 'WorkflowPermissionEditor.aspx?WorkflowId=" + WorkflowId + "&EntityType=Group';return false;");
            addProcessRolePermissionsButton.Attributes.Add("onclick", "window.location.href = 'WorkflowPermissionEditor.aspx?WorkflowId=" + WorkflowId + "&EntityType=ProcessRole';return false;");
        }

        private void OnWorkflowNeeded(object sender, EventArgs e)
        {
            var permissionGrid = WizardForm.WizardPages[0].FindControl<PermissionGrid>("PermissionGridControl");

            permissionGrid.Workflow = base.Workflow;
        }

        public void OnClearOnlyWorkflowPermissions(object sender, EventArgs e)
        {
            var permissionGrid = WizardForm.WizardPages[0].FindControl<PermissionGrid>("PermissionGridControl");

            // Clears only the permissions on the workflow element itself.
            permissionGrid.ClearOnlyWorkflowElementPermissions();
        }

        public void OnClearWorkflowAndActivityPermissions(object sender, EventArgs e)
        {
            var permissionGrid = WizardForm.WizardPages[0].FindControl<PermissionGrid>("PermissionGridControl");

            // Passes the workflow's activities so their permissions are cleared along with the
            // workflow's.
            permissionGrid.ClearWorkflowAndActivityPermissions(this.Workflow.Activities);
        }
	}
}
