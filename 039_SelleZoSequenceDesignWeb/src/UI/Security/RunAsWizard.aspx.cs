/*
 * Hosts the RunAsEditor in a modal wizard page for creating or editing one credential, driven by
 * options parsed from the request's query string. On every load, the editor is told whether the
 * credential is new and which credential type to use. OK saves through the editor and returns the
 * saved credential's Id to the opening window; Cancel closes the dialog without a return value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Web.Utility;
using IServiceProviderEx = SelleZo.Sequence.Runtime.IServiceProviderEx;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public partial class RunAsWizard : SystemDefinitionObjectWizard
    {
        private WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage) WizardForm.ActivePage; }
        }

        private RunAsWizardOptions options;

        private RunAsWizardOptions Options
        {
            get
            {
                if (options == null)
                    options = new RunAsWizardOptions(this, Request.Url.Query);
                return options;
            }
        }

        private RunAsEditor RunAsEditor
        {
            get
            {
                return WizardPage.FindControl<RunAsEditor>("RunAsEditor");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            RunAsEditor.IsNew = Options.IsNew;

            // This runs on postbacks too, so the editor gets its credential and type on every
            // request. Taking the type from the loaded credential's assembly-qualified name,
            // rather than from the query, keeps CredentialType consistent with the object being
            // edited.
            if (!Options.IsNew)
            {
                RunAsEditor.Credential = CredentialProvider.Instance.GetCredential(Options.CredentialDefinitionId, this);
                Options.Type = RunAsEditor.Credential.GetType().AssemblyQualifiedName;
            }

            RunAsEditor.CredentialType = Options.Type;

            WizardForm.CancelButtonClick += OnCancelButtonClick;
            WizardForm.OkButtonClick += OnOkButtonClick;
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid) 
                return;
            
            try
            {
                // Save runs before any script is written, so if it throws, no closing script is
                // sent and the error goes to ShowError.
                RunAsEditor.Save();

                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                Response.Write(JsUtil.EncloseJsValueString(RunAsEditor.Editor.Credential.Id.ToString()));
                Response.Write(";\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");
                Response.End();
            }
            catch (System.Threading.ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                this.GetService<IUIService>().ShowError(ex);
            }
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
    }
}
