/*
 * Hosts the due date editor in a popup wizard page. OK and Finish share one handler. If the page
 * validates, that handler opens an edit context on the designer's activity, has the DueDateEditor
 * on the active wizard page copy its values onto it, submits the changes and registers a script
 * that closes the window. Cancel writes a minimal page that only closes the window and then ends
 * the response.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using System.Web.UI;
using System.Resources;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.Proxies;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Management.ObjectSerialization;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.ActivityTypes.WebDesign;
using SelleZo.Sequence.Definitions;
using System.Diagnostics;

namespace SelleZo.Sequence.HotOperations.Design.Web.UI.Activities.DynamicTask
{
    public class DueDateWizard : ActivityPage
    {
        protected WizardForm wizardForm;
        protected WizardTemplatedPage dueDateEditorPage;

        private WorkflowElementDesigner<Activity> Designer
        {
            get
            {
                return Host.GetDesigner();
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // Finish and OK are routed to the same handler, so either button commits the edit.
            wizardForm.OkButtonClick += WizardFormOkButtonClick;
            wizardForm.FinishButtonClick += WizardFormOkButtonClick;
            wizardForm.CancelButtonClick += WizardFormCancelButtonClick;
        }

        #region Overrides

        protected override void Render(HtmlTextWriter writer)
        {
            this.dueDateEditorPage.Title = "DynamicTask Task Due Date";

            base.Render(writer);
        }

        #endregion Overrides

        #region Private Methods

        /// <summary>
        /// Shows the cancel script.
        /// Assumes the window was shown using Javascript.
        /// </summary>
        private void WizardFormCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.close()\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Response.End stops the rest of the page from rendering, so only the closing script
            // reaches the browser.
            Response.End();
        }

        private void WizardFormOkButtonClick(object sender, EventArgs e)
        {
            // An invalid page leaves the window open with its validation messages and saves
            // nothing.
            if (!Page.IsValid)
            {
                return;
            }

            Activity element;
            // The edit context hands out the element to change. The edits are committed only
            // through SubmitChanges below.
            using (var context = Designer.RequestEditContext(out element))
            {
                try
                {
                    this.wizardForm.ActivePage.FindControl<DueDateEditor>("DueDateEditor").SaveTo(element);

                    context.SubmitChanges();

                }
                catch (Exception ex)
                {
                    // On failure the message is shown and the method returns before the close
                    // script is registered, so the wizard stays open for a retry.
                    GetService<IUIService>().ShowError(ex.Message);
                    return;
                }

                Page.ClientScript.RegisterStartupScript(typeof(Page), "close", "window.close();", true);

            }
        }

        #endregion Private Methods
    }
}
