/*
 * Page that hosts the one-click-action wizard. Only the Finish button is wired. On Finish it finds
 * the OneClickActionDetails control inside the wizard page's template container and lets it save
 * into the activity from a designer edit context. It then submits the change and closes the
 * dialog. If saving fails, the error message is shown and the dialog stays open.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca
{
	public class OneClickActionWizard : ActivityPage
	{
        private WorkflowElementDesigner<Activity> designer;

        protected WizardForm wizardForm;
        protected WizardTemplatedPage oneClickActionWizard;

        protected override void CreateChildControls()
		{
            base.CreateChildControls();

            // The designer is kept for the Finish handler, which asks it for an edit context.
            this.designer = Host.GetDesigner();
            wizardForm.FinishButtonClick += OnFinishButtonClick;
		}

		protected void OnFinishButtonClick(object sender, EventArgs e)
		{			
            try
            {
                Activity activity;
                using (WorkflowEditContext context = designer.RequestEditContext(out activity))
                {
                    // The details control sits inside the templated page's content container, so
                    // it is searched for there rather than on the wizard form itself.
                    OneClickActionDetails page = wizardForm.FindControl<WizardTemplatedPage>("oneClickActionWizard").ContentTemplateContainer.FindControl<OneClickActionDetails>("oneClickActionDetails");
                    page.SaveTo(activity);
                    // Changes are submitted even if the workflow has validation errors.
                    context.SubmitChanges(WorkflowEditContextSubmitOptions.IgnoreValidationErrors);
                }      
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex.Message);
                return;
            }

            // Runs only after a successful submit. It calls top.closeDialog directly, with no
            // fallback to closing the window.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close", "top.closeDialog(window);", true);
		}
    }
}
