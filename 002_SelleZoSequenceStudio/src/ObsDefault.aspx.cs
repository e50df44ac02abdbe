/*
 * Fills the welcome page's text on each request just before rendering: it sets the master page's
 * title and builds a sentence that ends in a link opening a wizard window.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using SelleZo.Sequence.Studio.BasePages;
using SelleZo.Sequence.Studio.Resources;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Studio.Utility;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Studio
{
    /// <summary>
    /// Default Page
    /// </summary>
    public partial class ObsDefault : ObsSecuredPage
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            ((ObsMaster)Master).PageTitle = RsText.WelcomeToOrganization;
            lblDescription.Text = RsText.OrganizationTreeDescription + " ";
            hlHere.Text = RsText.Here + ".";
            // The link works through this onclick script call, which opens the connection wizard
            // in an 800 by 600 window.
            hlHere.Attributes["onclick"] = "openWizardWindow(\"Tables/ActiveDirectory/ADConnWizard.aspx\", 800, 600);";
        }
    }
}
