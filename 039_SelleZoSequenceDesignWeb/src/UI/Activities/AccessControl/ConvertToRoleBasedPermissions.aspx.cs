/*
 * Switches the current workflow space to role-based authorization inside one edit context, then
 * moves the wizard to its result page and asks the browser to refresh the parent's root workspace
 * node and reload the opener window. If any step throws, the error is logged and the same result
 * page shows its error panel instead of the success panel.
 */
using System;
using System.Web.UI;
using SelleZo.Sequence.ActivityModel;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Web.UI;
using WizardTemplatedPage = SelleZo.Sequence.Design.Web.UI.WebControls.WizardTemplatedPage;

namespace SelleZo.Sequence.Design.Web.UI.Activities.AccessControl
{
    public partial class ConvertToRoleBasedPermissions : WorkflowSpacePage
    {
        /// <summary>
        /// The user needs both the design-time view and edit actions to open this page.
        /// </summary>
        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get { return new[] { WorkflowDesignTimeAuthorizedActions.View, WorkflowDesignTimeAuthorizedActions.Edit }; }
        }

        protected void OnBtnConvertClick(object sender, EventArgs e)
        {
            try
            {
                using (var editCtx = Host.RequestEditContext())
                {
                    ((WorkflowSpace)editCtx.RootWorkflowElement).Authorization.AuthorizationMode = WorkflowSpaceAuthorizationMode.RoleBased;
                    // Validation runs before submitting, so an invalid space throws here and
                    // nothing is saved.
                    editCtx.Validate();
                    editCtx.SubmitChanges();
                }

                WizardForm.ActivePageIndex = 1;

                ScriptManager.RegisterClientScriptBlock(this, GetType(), "RefreshSpace", "window.parent.refreshRootWorkspaceNode(); top.getOpener(window).location.reload();" , true);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError("ConvertToRoleBasedPermissions", ex.Message, ex);
                // Page index 1 holds both the success and the error panel, and only their
                // visibility differs.
                var panelError = WizardForm.WizardPages[1].FindControl<System.Web.UI.WebControls.Panel>("PnlErrorMessage");
                var succesPanel = WizardForm.WizardPages[1].FindControl<System.Web.UI.WebControls.Panel>("PnlSuccesMessage");
                succesPanel.Visible = false;
                panelError.Visible = true;
                WizardForm.ActivePageIndex = 1;
            }
        }
    }
}
