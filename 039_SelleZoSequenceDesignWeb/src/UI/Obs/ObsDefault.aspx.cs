/*
 * Welcome page of the organization area. At pre-render it sets the master page title, a
 * description, and a link that opens the Active Directory connection wizard as a modal dialog of
 * the top window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText;
using SelleZo.Sequence.Design.Web.UI.Tables.Resources;
using SelleZo.Sequence.Design.Web.UI.Masters;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    // Inside the namespace, so that it is found before the SelleZo.Sequence.Resources namespace.
    using Resources = SelleZo.Sequence.Design.Web.UI.Tables.Resources.RsText;


    public class ObsDefault : ObsSecuredPage
    {
        protected Label lblDescription;
        protected HyperLink hlHere;

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster)Master).PageTitle = Resources.WelcomeToOrganization;
            // The trailing space separates the description from the link text that follows it.
            lblDescription.Text = Resources.OrganizationTreeDescription + " ";
            hlHere.Text = Resources.Here + ".";
            // Clicking opens the wizard in a dialog on the top window rather than in this frame.
            hlHere.Attributes["onclick"] = @"top.showModalDialog(""Web/UI/ActiveDirectory/ADConnectionWizard.aspx"");"; 
        }
    }
}
