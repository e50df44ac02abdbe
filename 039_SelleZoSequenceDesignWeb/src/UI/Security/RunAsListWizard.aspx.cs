/*
 * Hosts the RunAsList control in a modal wizard page that needs write access, and hands the chosen
 * credential's name back to the opening window. Options are parsed lazily from the request's query
 * string. On the first request, a value given in the query preselects a credential. OK writes a
 * script that sets the dialog's return value and closes the dialog; Cancel closes it without a
 * return value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Utility;
using IServiceProviderEx = SelleZo.Sequence.Runtime.IServiceProviderEx;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public partial class RunAsListWizard : EntityQueryPage
    {
        public override string QueryPath
        {
            get { return "sys:Integration/Credentials"; }
        }

        private WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage) WizardForm.ActivePage; }
        }

        private RunAsListWizardOptions options;

        private RunAsListWizardOptions Options
        {
            get
            {
                // Parsed at most once per page instance from the raw query, using the constructor
                // that reads an existing query rather than the one that sets dialog defaults.
                if (options == null)
                    options = new RunAsListWizardOptions(this, Request.Url.Query);
                return options;
            }
        }

        protected override TablePermissionAccess MinimumPermissionsRequired
        {
            get
            {
                return TablePermissionAccess.Write;
            }
        }

        private RunAsList RunAsList
        {
            get
            {
                return WizardPage.FindControl<RunAsList>("RunAsList");
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // The page's own load runs before the child control's, so SelectedDefinitionName is
            // already set when RunAsList first binds its list.
            if (!Page.IsPostBack)
                if (!string.IsNullOrEmpty(Options.Value))
                {
                    var ctrl = RunAsList;
                    ctrl.Credential = CredentialProvider.Instance.GetCredential(Options.Value, this);
                    ctrl.SelectedDefinitionName = Options.Value;
                }

            WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
            WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid) 
                return;
            
            try
            {
                var ctrl = RunAsList;

                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                // Returns the credential's name as a JavaScript string literal. The RunAsWizard
                // dialog returns an Id instead.
                Response.Write(JsUtil.EncloseJsValueString(ctrl.Credential.Name));
                Response.Write(";\n");
                Response.Write("top.closeDialog(window)\n");
                Response.Write("\n//-->\n</script></head><body></body></html>");
                // Response.End aborts the thread. The empty catch below absorbs that exception so
                // that a normal close is not reported through ShowError.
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
