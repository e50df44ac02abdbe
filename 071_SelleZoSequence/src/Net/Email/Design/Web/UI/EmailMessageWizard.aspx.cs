/*
 * Code-behind for the email message editing dialog. The EmailEditor pulls the activity's current
 * message on demand. Finish writes the editor's contents into the activity through a designer edit
 * context and commits them. Cancel, or a successful Finish, closes the dialog through the top
 * window's closeDialog script.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Net.Email.Activities;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class EmailMessageWizard : ActivityPage
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage EmailEditorPage;

        WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }

        EmailEditor EmailEditor
        {
            get { return WizardPage.FindControl<EmailEditor>("EmailEditor"); }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            WizardForm.FinishButtonClick += OnFinishButtonClick;
            WizardForm.CancelButtonClick += OnCancelButtonClick;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            // The editor raises this event to ask for its message, so the page hands over the
            // stored message only when the editor requests it.
            EmailEditor.EmailMessageNeeded += OnEditorEmailMessageNeeded;
        }

        void OnEditorEmailMessageNeeded(object sender, System.EventArgs e)
        {
            if (Activity is EmailActivity)
            {
                EmailEditor.Email = ((EmailActivity)Activity).Message;
            }
        }

        protected void OnFinishButtonClick(object sender, System.EventArgs e)
        {
            if (!Page.IsValid)
                return;

            IWorkflowElementDesignerHost<SelleZo.Sequence.Activity> serviceHost = GetService<IWorkflowElementDesignerHost<SelleZo.Sequence.Activity>>();
            if (serviceHost != null)
            {
                SelleZo.Sequence.Activity activityDesign;

                try
                {
                    // The editor saves into the activity given out by the edit context, and
                    // SubmitChanges is called inside the using block, before the context is
                    // disposed.
                    using (WorkflowEditContext context = serviceHost.GetDesigner().RequestEditContext(out activityDesign))
                    {
                        EmailActivity emailActivity = activityDesign as EmailActivity;
                        EmailEditor.SaveTo(emailActivity.Message);

                        context.SubmitChanges();
                    }
                }
                catch (System.Exception ex)
                {
                    IUIService uiService = GetService<IUIService>();
                    // Any failure while editing or committing is shown to the user. The dialog
                    // stays open because the close script is never registered.
                    uiService.ShowError(ex.Message);
                    return;
                }
            }
            Page.ClientScript.RegisterStartupScript(typeof(System.Web.UI.Page), "close", "top.closeDialog(window);", true);
        }


        void OnCancelButtonClick(object sender, System.EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ending the response sends only this small page that closes the dialog. This skips
            // the rest of the page lifecycle and any save.
            Response.End();
        }
    }
}
