/*
 * Handles the page that deletes a workflow or its entire space. Before rendering, the page sets
 * the page title and registers the Delete and Cancel buttons with the client script manager. On
 * Delete, the checked radio button chooses the action. A client script then reports the workflow
 * id, the space id and whether the space went too, and closes the window. If deletion throws, the
 * error message is shown in an alert instead.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Security.AccessControl;


namespace SelleZo.Sequence.Design.Web.UI
{
    public partial class DeleteWorkflowWizard : WorkflowPage
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.WizardForm.ActivePage.Title = String.Format("Delete Workflow {0}", Workflow.Name);

            WizardButton btnDelete = WizardForm.WizardPages[0].FindControl<WizardButton>("btnDelete");
            WizardButton btnCancel = WizardForm.WizardPages[0].FindControl<WizardButton>("btnCancel");
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnDelete);
            ScriptManager.GetCurrent(this).RegisterControlOnClient(btnCancel);
        }

        protected void btnDelete_Click(object sender, EventArgs e)
        {
            bool bDeleteAll = false;
            // A checked "rdDelete2" means the whole space is deleted; otherwise only this workflow
            // is.
            RadioButton rdDelete2 = WizardForm.ActivePage.FindControl<RadioButton>("rdDelete2");
            IWorkflowDesignService designService = Engine.GetService<IWorkflowDesignService>();

            if (rdDelete2.Checked == true)
            {
                bDeleteAll = true;
            }
            else
            {
                bDeleteAll = false;
            }

            // The space also counts as deleted when this workflow is its only one; this is
            // computed before the delete, while the space still lists the workflow.
            bool bDeleteSpace = bDeleteAll || (!bDeleteAll && Workflow.Space.Workflows.Count == 1);
            StringBuilder callbackScript = new StringBuilder();
            callbackScript.AppendFormat("var workflowId='{0}';\n", Workflow.Id);
            callbackScript.AppendFormat("var spaceId='{0}';\n", Workflow.Space.Id);
            callbackScript.AppendFormat("var deleteSpace={0};\n", (bDeleteSpace ? "true" : "false"));
            callbackScript.Append("CloseWindow();\n");

            // The closing script is registered only after the delete call returns, so a failed
            // delete leaves the window open.
            try
            {
                if (bDeleteAll)
                {
                    designService.DeleteWorkflowSpace(Workflow.Space);
                }
                else
                {
                    designService.DeleteWorkflow(Workflow);
                }

                ScriptManager.RegisterStartupScript(this, typeof(Page), "close window", callbackScript.ToString(), true);
            }
            catch (Exception ex)
            {
                // The exception text is encoded for JavaScript before it is placed inside the
                // quoted alert string.
                string userMessage = SelleZo.Sequence.Web.Security.AntiXss.JavaScriptEncode(ex.Message, false);
                ScriptManager.RegisterStartupScript(this, typeof(Page), "delete workflow", string.Format("wzFixSize();\nalert(\"Error deleting the workflow.\\n{0}\");", userMessage), true);
            }
        }
    }
}
