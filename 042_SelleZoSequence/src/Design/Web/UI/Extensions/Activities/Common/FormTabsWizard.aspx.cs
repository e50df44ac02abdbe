/*
 * Page that hosts the form-tabs wizard. It wires the wizard's OK and Cancel buttons when child
 * controls are created. OK saves the tab selection from the FormTabsDetails control into the
 * activity inside an edit context, submits it, and then closes the window. Cancel only closes the
 * window. If saving throws, the error is shown and the window stays open.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Common
{
	public class FormTabsWizard : ActivityPage
	{
        private WorkflowElementDesigner<Activity> designer;
        /// <summary>
        /// Uses the top window's closeDialog when it is defined as a function, so the page can
        /// close itself inside a dialog host or as a plain pop-up window.
        /// </summary>
        private const string CloseWindowScript = 
@"if (typeof top.closeDialog === ""function"")
{
    top.closeDialog(window);
}
else
{
    top.close();
}
";

        protected WizardForm WizardForm;
        protected WizardTemplatedPage FormTabsPage;

        protected override void CreateChildControls()
		{
            base.CreateChildControls();

            // The designer is kept for the OK handler, which asks it for an edit context.
            this.designer = Host.GetDesigner();
            WizardForm.OkButtonClick += OnOkButtonClick;
            WizardForm.CancelButtonClick += OnCancelButtonClick;
		}

		protected void OnCancelButtonClick(object sender, EventArgs e)
		{
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close", CloseWindowScript, true);
        }

        protected void OnOkButtonClick(object sender, EventArgs e)
        {
            // The save is skipped when any page validator failed.
            if(!Page.IsValid)
            {
                return;
            }

            try
            {
                Activity activity;
                // Disposing the context ends the edit, so SaveTo and SubmitChanges must run inside
                // the using block.
                using (WorkflowEditContext context = designer.RequestEditContext(out activity))
                {
                    // The details control is looked up by ID on the first wizard page.
                    FormTabsDetails details = WizardForm.WizardPages[0].FindControl<FormTabsDetails>("FormTabsDetailsControl");
                    details.SaveTo(activity);                    

                    // Changes are submitted even if the workflow has validation errors.
                    context.SubmitChanges(WorkflowEditContextSubmitOptions.IgnoreValidationErrors);
                }      
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex.Message);
                return;
            }

            // Reached only after a successful submit, because the catch block returns.
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "close", CloseWindowScript, true);
        }
    }
}
