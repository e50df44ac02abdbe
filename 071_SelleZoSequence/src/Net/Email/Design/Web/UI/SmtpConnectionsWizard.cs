/*
 * Dialog page for picking an SMTP connection by name. It hosts SmtpConnectionsList and, on the
 * first request, seeds the list's selection with the name passed in its options. On OK it answers
 * with a script page that returns the selected connection's name to the opener and closes the
 * dialog. Cancel closes the dialog without a value.
 */
using System;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web.Utility;
using WizardPage = SelleZo.Sequence.Design.Web.UI.WebControls.WizardPage;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI
{
    public class SmtpConnectionsWizard : SystemDefinitionObjectWizard
    {
        protected WizardForm WizardForm;
        protected WizardTemplatedPage SPConnectionPage;

        WizardTemplatedPage WizardPage
        {
            get
            {
                return (WizardTemplatedPage)WizardForm.ActivePage;
            }
        }

        SmtpConnectionsWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new SmtpConnectionsWizardOptions(this, Request.Url.Query);
                }

                return options;
            }
        }

        private SmtpConnectionsWizardOptions options;

        private SmtpConnectionsList ConnectionsList
        {
            get
            {
                return WizardPage.FindControl<SmtpConnectionsList>("SmtpConnectionsList");
            }
        }
        
        /// <summary>
        /// Handlers are attached on each request, after the base has built the child controls.
        /// </summary>
        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            WizardForm.OkButtonClick += OnOkButtonClick;
            WizardForm.CancelButtonClick += OnCancelButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(WizardPage.FindControl<System.Web.UI.WebControls.Button>("Ok"));
            
            // Seeding happens on the first request only. This page's prerender runs before the
            // list's, so the name is set when the list first binds and reselects by it.
            if (!Page.IsPostBack)
            {
                string connectionName = Options.ConnectionName;
                
                if (!string.IsNullOrEmpty(connectionName))
                {
                    ConnectionsList.SelectedConnectionName = connectionName;
                }
            }
            
            base.OnPreRender(e);
        }

        /// <summary>
        /// Returns the name, not the id, JS-escaped. If nothing was ever selected, this is the
        /// list's empty default.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");
            Response.Write("window.returnValue=");
            Response.Write(JsUtil.EncloseJsValueString(
                ConnectionsList.SelectedConnectionName));
            Response.Write(";" + "\n");
            Response.Write("top.closeDialog(window);" + "\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
        
        /// <summary>
        /// Closes the dialog without setting window.returnValue.
        /// </summary>
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write(@"<html><head><script type=""text/javascript""><!--//" + "\n");
            Response.Write("top.closeDialog(window);" + "\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
    }
}
