/*
 * Dialog page whose wizard hosts the ConnectionSettings control. On finish it saves the chosen
 * default connections and writes a minimal page that asks the top window to close this dialog.
 */
namespace SelleZo.Sequence.Analytics.Design.DesignerOptions
{
    using System;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public partial class DashboardDesignerOptions : SequencePage
    {
        private ConnectionSettings Settings
        {
            // The control is looked up on whichever wizard page is active, by the id
            // "ConnectionsSettings".
            get { return this.DesignerOptionsWizardForm.ActivePage.FindControl<ConnectionSettings>("ConnectionsSettings"); }
        }

        protected void OnFinishButtonClick(object sender, EventArgs e)
        {
            // A failing validator (such as the required SSRS connection) stops here, so nothing is
            // saved.
            if (!Page.IsValid)
                return;

            this.Settings.Save();

            this.Response.Write("<html><head><script type=\"text/javascript\"><!--//\n");
            this.Response.Write("top.closeDialog(window)\n");
            this.Response.Write("\n//-->\n</script></head><body></body></html>");
            // Response.End stops the rest of the page from rendering, so the response is only the
            // closing script.
            this.Response.End();
        }

        protected override void OnError(EventArgs e)
        {
            base.OnError(e);
        }
    }
}
