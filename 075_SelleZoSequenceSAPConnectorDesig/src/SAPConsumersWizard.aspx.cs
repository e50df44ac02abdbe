/*
 * Modal page that hosts SAPConsumersList in a wizard form and returns the chosen consumer's name
 * to the window that opened it. On the first request, a value in the query string preselects that
 * consumer by name. OK writes a small page that sets window.returnValue to the selected name and
 * closes the window; Cancel closes it without a return value.
 */
using System;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence;
using System.Web;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP
{
    public class SAPConsumersWizard : SequencePage
    {
        private SAPConsumersWizardOptions options;

        protected WizardTemplatedPage SAPConsumersPage;
        protected WizardForm WizardForm;

        private WizardTemplatedPage WizardPage
        {
            get { return (WizardTemplatedPage)WizardForm.ActivePage; }
        }
        private SAPConsumersList ConsumersList
        {
            get
            {
                return WizardPage.FindControl<SAPConsumersList>("SAPConsumersList");
            }
        }
        /// <summary>
        /// Parsed lazily from the request's query string and cached for the rest of the request.
        /// </summary>
        private SAPConsumersWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new SAPConsumersWizardOptions(this, Request.Url.Query);
                }

                return options;
            }
        }

        protected override void CreateChildControls()
        {
            base.CreateChildControls();

            WizardForm.OkButtonClick += new EventHandler(OnOkButtonClick);
            WizardForm.CancelButtonClick += new EventHandler(OnCancelButtonClick);
        }
        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(WizardPage.FindControl<Button>("Ok"));

            // Done only on the first request, so postbacks do not overwrite the user's selection.
            if (!Page.IsPostBack)
            {
                SAPConsumersWizardOptions options = new SAPConsumersWizardOptions(this, Request.Url.Query);
                
                if (!string.IsNullOrEmpty(Options.Value))
                {
                    ConsumersList.SelectedDefinitionName = options.Value;
                }
            }

            base.OnPreRender(e);
        }
        /// <summary>
        /// The name passes through JsUtil.EncloseJsValueString before it is written into the
        /// script. Response.End stops the request, so nothing else is rendered after this page.
        /// </summary>
        private void OnOkButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");

            Response.Write("window.returnValue=");
            Response.Write(SelleZo.Sequence.Web.Utility.JsUtil.EncloseJsValueString(ConsumersList.SelectedDefinitionName));
            Response.Write(";\n");

            Response.Write("window.close()\n");
            Response.Write("\n//-->\n</script></head><body></body></html>"); ;
            Response.End();
        }
        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.close()\n");
            Response.Write("\n//-->\n</script></head><body></body></html>"); ;
            Response.End();
        }
    }
}
