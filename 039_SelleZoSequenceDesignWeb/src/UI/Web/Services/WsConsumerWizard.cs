/*
 * Runs a modal-dialog wizard page for creating or editing a web service consumer definition.
 * Options are parsed lazily from the request's query string. On the first request, OnPreRender
 * either loads the existing definition into the discovery control on the active wizard page or
 * marks that control as new, and Render enables Ok only once the control holds a definition. Ok
 * saves through the control, then writes a script that returns the definition id and closes the
 * dialog; Cancel only closes it.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Web.Services;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Design.Web.UI.Web.Services
{
    public class WsConsumerWizard : SystemDefinitionObjectWizard
    {
        WsConsumerWizardOptions options;
        protected WizardForm WizardForm;
        protected WizardTemplatedPage WebServiceConsumerPage;

        #region Protected

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // The handlers are wired on every request, including postbacks, because ASP.NET raises
            // click events after Load.
            WizardForm.CancelButtonClick += this.OCancelButtonClick;
            WizardForm.OkButtonClick += this.OnOkButtonClick;
        }

        protected override void OnPreRender(EventArgs e)
        {
            // The discovery control is seeded only on the first request; on postbacks this method
            // does not reassign it.
            if (!Page.IsPostBack)
            {
                var consumerDisco = WebServiceConsumerDiscoveryControl;

                if (!Options.IsNew)
                {
                    var consumer = WebServiceConsumerDefinition.GetWebServiceConsumer(this, Options.WebServiceConsumerDefinitionId);
                    if (consumer != null)
                    {
                        consumerDisco.Definition = (WebServiceConsumerDefinition)consumer.Clone();
                    }
                }
                else
                {
                    consumerDisco.IsNew = true;
                }
            }

            base.OnPreRender(e);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            // This runs at render time, after the event handlers, so the button reflects any
            // definition set during this postback.
            WizardForm.ActivePage.FindControl<Button>("Ok").Enabled =
                (WebServiceConsumerDiscoveryControl.Definition != null);

            base.Render(writer);
        }

        #endregion

        #region Private

        private WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }

        private WsConsumerWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    // Built once per request from the raw query string and cached in the field.
                    options = new WsConsumerWizardOptions(this, Request.Url.Query);
                }

                return options;
            }
        }

        private WsConsumerDisco WebServiceConsumerDiscoveryControl
        {
            get { return WizardPage.FindControl<WsConsumerDisco>("WsConsumerDisco"); }
        }

        private void OnOkButtonClick(object sender, EventArgs e)
        {
            if (!Page.IsValid)
            {
                return;
            }

            try
            {
                var control = WebServiceConsumerDiscoveryControl;

                control.Save();

                // Response.End throws ThreadAbortException to stop the page, and the first catch
                // swallows it so it is not reported as an error.
                Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
                Response.Write("window.returnValue=");
                Response.Write(JsUtil.EncloseJsValueString(control.Definition.Id.ToString()));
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
                // Save or write failures are shown through the UI service, and the dialog stays
                // open.
                GetService<IUIService>().ShowError(ex);
            }


        }

        private void OCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");
            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }

        #endregion
    }
}
