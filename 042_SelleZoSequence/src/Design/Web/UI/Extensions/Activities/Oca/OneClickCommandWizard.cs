/*
 * Hosts the command details control in a wizard dialog. On OK, if the page is valid, it opens an
 * edit context on the designed activity, has the details control write the command into it, and
 * submits the changes. It then returns the name, alias and description to the opener as a
 * three-element array and closes the dialog. A failure is shown through the UI service, and the
 * dialog stays open.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Masters;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.Activities.Oca
{
    public class OneClickCommandWizard : ActivityPage
    {
        WorkflowElementDesigner<Activity> designer;

        protected WebControls.ValidationSummary finishSummary;
        protected WebControls.ValidationSummary addSummary;
        protected WebControls.WizardForm wizardForm;
        protected WebControls.WizardTemplatedPage oneClickCommandWizard;

        public new Masters.Wizard Master
        {
            get { return (Masters.Wizard)base.Master; }
        }

        #region ActivityPage
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            // The designer is kept for the OK handler, which runs after child controls are
            // created.
            designer = Host.GetDesigner();

            wizardForm.OkButtonClick += this.OnOKButtonClick;
        }
        #endregion

        #region Event Handlers
        protected void OnOKButtonClick(object sender, EventArgs e)
        {
            // Any failed validator, such as name uniqueness or assignment types, leaves the page
            // open so the summaries show.
            if (!this.Page.IsValid)
            {
                return;
            }

            OneClickCommandDetails oneClickCommandDetails = null;
            try
            {
                Activity activity;

                // Changes are persisted only if SubmitChanges is reached; an exception skips it,
                // and the using block still disposes the context.
                using (WorkflowEditContext context = designer.RequestEditContext(out activity))
                {
                    oneClickCommandDetails = wizardForm.FindControl<WebControls.WizardTemplatedPage>("oneClickCommandWizard")
                                                .ContentTemplateContainer.FindControl<OneClickCommandDetails>("oneClickCommandDetails");

                    oneClickCommandDetails.SaveTo(activity);

                    context.SubmitChanges();
                }
            }
            catch (Exception ex)
            {
                GetService<IUIService>().ShowError(ex.Message);

                return;
            }

            StringBuilder js = new StringBuilder();
            // Each text is quoted as a JavaScript string literal and read from the details control
            // by ID, in the order name, alias, description.
            js.AppendFormat("var commandvalues =[{0},{1},{2}];\n",
                JsUtil.EncloseJsValueString(oneClickCommandDetails.FindControl<TextBox>("NameTextBox").Text),
                JsUtil.EncloseJsValueString(oneClickCommandDetails.FindControl<TextBox>("AliasTextBox").Text),
                JsUtil.EncloseJsValueString(oneClickCommandDetails.FindControl<TextBox>("DescriptionTextBox").Text));

            js.Append("window.returnValue=commandvalues;\n");
            js.Append("top.closeDialog(window);\n");
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(Page), "returnValues", js.ToString(), true);
        }
        #endregion
    }
}
