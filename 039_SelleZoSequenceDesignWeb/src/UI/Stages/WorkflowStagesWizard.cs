/*
 * Hosts a dialog page with a wizard whose active page contains a WorkflowStagesList. OK saves that
 * list's choices into the root workflow of an edit context requested from the host, submits only
 * the definition, and then closes the dialog through a startup script. Cancel closes the dialog
 * without saving.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Utils;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Stages
{
	public class WorkflowStagesWizard : WorkflowPage
	{
		protected WizardForm WizardForm;

		private WizardTemplatedPage WizardPage
		{
			get { return (WizardTemplatedPage)WizardForm.ActivePage; }
		}

		private WorkflowStagesList WorkflowStagesList 
		{
			get
			{
				return WizardPage.FindControl<WorkflowStagesList>("WorkflowStagesList");
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			WizardForm.CancelButtonClick += OnCancelButtonClick;
			WizardForm.OkButtonClick += OnOkButtonClick;
		}

		protected override void OnPreRender(EventArgs e)
		{
			// The OK button inside the active wizard page is registered for client-side access
			// before base rendering.
			this.RegisterControlOnClient(WizardPage.FindControl<Button>("Ok"));

			base.OnPreRender(e);
		}

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
                return;

            try
            {
                using (var context = Host.RequestEditContext())
                {
                    var workflow = (Workflow)context.RootWorkflowElement;
                    this.WorkflowStagesList.SaveTo(workflow);
                    context.SubmitChanges(WorkflowEditContextSubmitOptions.DefinitionOnly);
                }
            }
            catch (Exception ex)
            {
                // Only the message is shown and the handler returns, so the dialog stays open
                // after a failed save.
                this.GetService<IUIService>().ShowError(ex.Message);
                return;
            }

            Page.ClientScript.RegisterStartupScript(typeof(Page), "close", "top.closeDialog(window);", true);
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
			Page.ClientScript.RegisterStartupScript(typeof(Page), "close", "top.closeDialog(window);", true);
        }
	}
}
