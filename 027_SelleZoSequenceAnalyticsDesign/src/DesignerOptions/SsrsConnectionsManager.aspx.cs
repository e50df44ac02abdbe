/*
 * Modal dialog page that hosts the connections list. On the first request it passes the connection
 * Id from the query string to the list, which also makes that connection the default. Finish
 * writes a script that returns the selected connection's Id to the opener and closes the dialog.
 * Cancel closes it without a return value.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Design.DesignerOptions;

namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
    public partial class SsrsConnectionsManager : SequencePage
    {
        protected WizardForm SSRSConnectionWizardForm;
        protected WizardTemplatedPage MainPage;

        private SsrsConnectionsList ConnectionsList
        {
            get { return SSRSConnectionWizardForm.TemplatedPages[0].FindControl<SsrsConnectionsList>("ConnectionsList"); }
        }

        private WizardTemplatedPage WizardPage
        {
            get
            {
                // Cast to WizardTemplatedPage so the finish button can be found inside the active
                // page.
                var page = (WizardTemplatedPage)SSRSConnectionWizardForm.ActivePage;
                return page;
            }
        }

        private SsrsConnectionsWizardOptions options;
        private SsrsConnectionsWizardOptions Options
        {
            get
            {
                if (options == null)
                {
                    options = new SsrsConnectionsWizardOptions(this, this.Request.Url.Query);
                }
                return options;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            this.RegisterControlOnClient(WizardPage.FindControl<Button>("FinishButton"));

            if (!IsPostBack)
            {
                var id = this.Options.ConnectionId;
                if (id != Guid.Empty)
                {
                    // Set before base.OnPreRender, and so before the list's own PreRender, which
                    // reads this Id when it first binds.
                    this.ConnectionsList.SelectedConnectionId = id;
                }
            }

            base.OnPreRender(e);
        }

        protected void OnFinishButtonClick(object sender, EventArgs e)
        {
            if (!this.Page.IsValid)
            {
                return;
            }

            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("window.returnValue=");
            // SelectedConnection fetches the definition again by the Id kept in the list's
            // ViewState.
            Response.Write(JsUtil.EncloseJsValueString(this.ConnectionsList.SelectedConnection.Id.ToString()));
            Response.Write(";\n");

            Response.Write("top.closeDialog(window)\n");

            Response.Write("\n//-->\n</script></head><body></body></html>");
            // Ends the response, so only the closing script is sent to the dialog.
            Response.End();
        }

        protected void OnCancelButtonClick(object sender, EventArgs e)
        {
            Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            Response.Write("top.closeDialog(window)\n");

            Response.Write("\n//-->\n</script></head><body></body></html>");
            Response.End();
        }
    }
}
