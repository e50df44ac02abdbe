/*
 * Holds the Reporting Services and SharePoint publishing settings. Its credential buttons open a
 * run-as list wizard in a modal dialog, and the wizard writes its result into the matching
 * credentials text box. Both text boxes are registered on the client.
 */
namespace SelleZo.Sequence.Analytics.Design.Publishing.DesignerOptions
{
    using System;
    using SelleZo.Sequence.Design.Web.UI;
    using SelleZo.Sequence.Design.Web.UI.Security;

    public partial class DashboardDesignerOptions : SequenceUserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // CancelPostBack keeps the button click on the client, so choosing credentials opens
            // the dialog without a round trip.
            btnReportingServicesCredentials.OnClientClick = UIExtensions.GetShowModalDialogReference(this.Page.ClientScript,
                new RunAsListWizardOptions(this)
                {
                    ClientValueControl = "txtReportingServicesCredentials",
                    CancelPostBack = true
                });

            btnSharePointCredentials.OnClientClick = UIExtensions.GetShowModalDialogReference(this.Page.ClientScript,
                new RunAsListWizardOptions(this)
                {
                    ClientValueControl = "txtSharePointCredentials",
                    CancelPostBack = true
                });

            // Registration makes the text boxes reachable from client script, which the dialog
            // needs to fill them by the names given above.
            this.RegisterControlOnClient(txtReportingServicesCredentials);
            this.RegisterControlOnClient(txtSharePointCredentials);
        }
    }
}
