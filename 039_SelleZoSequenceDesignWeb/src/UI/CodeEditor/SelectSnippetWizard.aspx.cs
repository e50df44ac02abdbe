/*
 * Wizard page that hosts the SelectSnippet control inside the active WizardTemplatedPage and
 * requires a logged-in user. While no snippet is selected, a startup script disables the OK button
 * on the client. Cancel closes the dialog on the client through top.closeDialog. OK replies with a
 * minimal HTML page that sets window.returnValue to the snippet's code and closes the dialog,
 * ending the response so the wizard markup is not sent.
 */
using System;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class SelectSnippetWizard : SequencePage
    {
        protected override void OnPreRender(EventArgs e)
        {
            var okButton = WizardPage.FindControl<System.Web.UI.WebControls.Button>("Ok");
            var cancelButton = WizardPage.FindControl<System.Web.UI.WebControls.Button>("Cancel");
            var selectSnippet = WizardPage.FindControl<SelectSnippet>("SelectSnippet");
            // The OK button is registered for client use before the startup script below refers to
            // it as Ok.
            this.RegisterControlOnClient(okButton);
            // Checked on every render, so once a postback selects a snippet the disabling script
            // is no longer emitted.
            if (string.IsNullOrEmpty(selectSnippet.SelectedSnippetId))
            {
                System.Web.UI.ScriptManager.RegisterStartupScript(this, typeof(System.Web.UI.Page), 
                    "disableOkButton", "Ok.disabled = true", true);
            }
            if (!IsPostBack)
            {
                //Close on cancel.
                cancelButton.OnClientClick = "top.closeDialog(window)";
            }
            base.OnPreRender(e);
        }

        protected void OnWizardFormOkButtonClick(object sender, EventArgs e)
        {
            var snippet = WizardPage.FindControl<SelectSnippet>("SelectSnippet").SelectedSnippet;
            // With no selection nothing is written and the page renders normally.
            if (snippet != null)
            {
                //We dont use JS serializer, so that when desrialized we can be 100% sure that script tags are excluded, and it gets recognized as string.
                Response.Write("<html><head><title>" + Title + "</title><script type=\"text/javascript\"><!--//\n");
                
                Response.Write("window.returnValue=");
                // The code goes through JsUtil.EncloseJsValueString rather than being concatenated
                // raw into the script.
                Response.Write(JsUtil.EncloseJsValueString(snippet.Code));
                Response.Write(";\n");

                Response.Write("top.closeDialog(window)\n");

                Response.Write("\n//-->\n</script></head><body></body></html>");
                // Ends the response here, so nothing of the wizard page is rendered after the
                // script document.
                Response.End();
            }
        }

        protected override bool IsAccessAllowed()
        {
            return IsLoggedIn();
        }

        /// <summary>
        /// All FindControl lookups above go through the wizard's active page, cast to
        /// WizardTemplatedPage.
        /// </summary>
        private WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }
    }
}
