/*
 * Lists an activity's permissions in a PermissionGrid and links to ActivityPermissionEditor.aspx
 * to add user, group or process-role permissions. The grid gets its workflow through its
 * WorkflowNeeded event, which is answered with the base page's Workflow.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls.Misc;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class ActivityPermissions : BaseOrganizationBasedActivityPermissionsPage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage PermissionsGridPage;

        private void OnWorkflowNeeded(object sender, EventArgs e)
        {
            WizardForm.WizardPages[0].FindControl<PermissionGrid>("PermissionGridControl").Workflow = Workflow;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var grid = WizardForm.WizardPages[0].FindControl<PermissionGrid>("PermissionGridControl");
            // Handler subscriptions are not kept across requests, so the grid's event is wired
            // again on every load, postbacks included.
            grid.WorkflowNeeded += OnWorkflowNeeded;

            // These links navigate in the browser and return false, so no postback occurs. The
            // query string carries WorkflowId, ActivityId and the EntityType the editor switches
            // on.
            WizardForm.WizardPages[0].FindControl<LinkButton>("AddUsersPermissions").Attributes.Add("onclick", "window.location.href = 'ActivityPermissionEditor.aspx?WorkflowId=" + WorkflowId + "&ActivityId=" + ActivityId + "&EntityType=User';return false;");
            WizardForm.WizardPages[0].FindControl<LinkButton>("AddGroupsPermissions").Attributes.Add("onclick", "window.location.href = 'ActivityPermissionEditor.aspx?WorkflowId=" + WorkflowId + "&ActivityId=" + ActivityId + "&EntityType=Group';return false;");
            WizardForm.WizardPages[0].FindControl<LinkButton>("AddProcessRolePermissions").Attributes.Add("onclick", "window.location.href = 'ActivityPermissionEditor.aspx?WorkflowId=" + WorkflowId + "&ActivityId=" + ActivityId + "&EntityType=ProcessRole';return false;");
        }

        public void OnClearAllPermissions(object sender, EventArgs e)
        {
            // The grid itself does the clearing; this page passes no filter of its own.
            WizardForm.WizardPages[0].FindControl<PermissionGrid>("PermissionGridControl").ClearOnlyWorkflowElementPermissions();
        }
    }
}
