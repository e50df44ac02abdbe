/*
 * Widget that renders into UserPreferencesContainerPanel as $ft.SEQFT.UserPreferences. In
 * prerender it loads its fingerprinted script and fills the texts of the sharing link, the
 * delegations link and the general settings button from RsManager. The link and button fields are
 * not created here, so they must already be set, for example from markup, when prerender runs.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Analytics.Queries;

using SelleZo.Sequence.Web.UI;
using SelleZo.Sequence.Setup.Web.UI;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Views.UI;
using SelleZo.Sequence.Setup.Web;
using SelleZo.Sequence.ProcessModel.Graphs;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web.Views;
using SelleZo.Sequence.Web.Utility;
using SelleZo.Sequence.Views.Setup;
using SelleZo.Sequence.Web.Json;
using SelleZo.Sequence.Flowtime.Helpers;
using SelleZo.Sequence.Flowtime.Serializer;

namespace SelleZo.Sequence.Flowtime.Controls
{
    public class UserPreferencesControl: WidgetControl
    {
        protected Panel UserPreferencesContainerPanel;
        protected HyperLink DelegationsLink;
        protected LinkButton GeneralSettingsButton;

        protected HyperLink ManageSharingLink;
               
        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.UserPreferences"; }
        }

        protected override Panel ContainerPanel
        {
            get { return UserPreferencesContainerPanel;}
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);		
            this.Page.ClientScript.RegisterClientScriptInclude("userPreferences", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/userPreferences.min.js"));
            // The texts are set in prerender on every request, after postback events, so each
            // render shows the current resource text; a missing key shows the key name.
            ManageSharingLink.Text = RsManager.GetString("ManageSharingLower");
            DelegationsLink.Text = RsManager.GetString("Delegations");
            GeneralSettingsButton.Text = RsManager.GetString("GeneralSettings");
        }
    }
}
