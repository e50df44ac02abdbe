/*
 * Shows the dialog that hosts the source control editor for a workflow. The page requires View and
 * Edit design-time rights and wires only the Cancel button. Cancel asks the opener's parent to
 * reload its activities and then closes the dialog.
 */
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Security.AccessControl;
using System;
using System.ComponentModel;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.SourceControl
{
    public class SourceControlWizard : WorkflowPage
    {
        protected WebControls.ValidationSummary PageValidationSummary;

        protected WebControls.WizardForm WizardForm;
        protected WebControls.WizardTemplatedPage SourceControlPage;

        protected override AuthorizedActionQualifiedName[] PermissionActions
        {
            get
            {
                // Both View and Edit are required to open this page.
                return new AuthorizedActionQualifiedName[]
                {
                    WorkflowDesignTimeAuthorizedActions.View,
                    WorkflowDesignTimeAuthorizedActions.Edit
                };
            }
        }

        private SourceControlEditor Editor
        {
            get
            {
                return this.WizardForm.ActivePage.FindControl<SourceControlEditor>("SourceControlEditor");
            }
        }

        protected override void CreateChildControls()
        {
            // Only Cancel is handled, and it is the path that closes the dialog.
            this.WizardForm.CancelButtonClick += OnCancelButtonClick;
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\">\n<!--//\n");
            // The reload call is wrapped in try/catch, so a missing opener or function does not
            // stop the dialog from closing.
            Response.Write("try{window.opener.parent.ReloadActs();}catch(err){}\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ends the response so the script is the only output.
            Response.End();
        }
    }
}
