/*
 * Renames the workflow space that the host is editing. On the first request the name box is filled
 * from the host's element. On OK the new name is written into an edit context, validated and
 * submitted, and a startup script closes the window. A failure shows its message and leaves the
 * window open.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using SelleZo.Sequence;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Activities.SmartForms;
using SelleZo.Sequence.Administration;
using SelleZo.Sequence.Authorization;
using SelleZo.Sequence.Collections;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Externals;
using SelleZo.Sequence.Externals.Services;
using SelleZo.Sequence.Linq;
using SelleZo.Sequence.Monitoring;
using SelleZo.Sequence.Processes.Online;
using SelleZo.Sequence.Processes.SourceControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Services;
using SelleZo.Sequence.SourceControl;
using SelleZo.Sequence.Specialized;
using System.Text;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI
{
    public partial class WorkflowSpaceWizard : WorkflowSpacePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();
            // Wired after the base has built its children, and again on every request, since event
            // wiring is not kept across postbacks.
            WizardForm.OkButtonClick += new System.EventHandler(WizardForm_OkButtonClick);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Filled only on the first request, so a postback keeps the name the user typed
            // instead of resetting it.
            if (!this.IsPostBack)
            {
                WizardForm.WizardPages[0].FindControl<TextBox>("txtWorkflowSpaceName").Text = Host.WorkflowElement.Name;
            }
        }

        private void WizardForm_OkButtonClick(object sender, System.EventArgs e)
        {
            if (Page.IsValid)
            {
                TextBox txtWorkflowSpaceName = WizardForm.WizardPages[0].FindControl<TextBox>("txtWorkflowSpaceName");


                try
                {
                    // Disposing the context ends the edit session whether or not SubmitChanges was
                    // reached.
                    using (WorkflowEditContext context = Host.RequestEditContext())
                    {
                        WorkflowSpace ws = (WorkflowSpace)context.RootWorkflowElement;
                        ws.Name = txtWorkflowSpaceName.Text;

                        // Validate runs before SubmitChanges; an exception from either goes to the
                        // catch block, and nothing after it in this block runs.
                        context.Validate();
                        context.SubmitChanges();
                    }
                }
                catch (Exception err)
                {
                    GetService<IUIService>().ShowError(err.Message);
                    // Returning here keeps the close script from being registered, so the window
                    // stays open with the error.
                    return;
                }

                StringBuilder updateScript = new StringBuilder();
                updateScript.Append("\n<script type=\"text/javascript\">\n<!--\\\n\t");
                updateScript.Append("CloseWindow();\n");
                updateScript.Append("//-->\n</script>");

                // A startup script is emitted at the end of the form, so CloseWindow runs only
                // after the page markup has loaded.
                Page.ClientScript.RegisterStartupScript(typeof(Page), "close", updateScript.ToString());
            }
        }
    }
}
