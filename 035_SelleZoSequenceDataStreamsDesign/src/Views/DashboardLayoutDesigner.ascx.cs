using System;

using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views
{
    /// <summary>
    /// Layout designer; adds the layout style and script on top of the shared set.
    /// </summary>
    public class DashboardLayoutDesigner : DashboardCommonViews
    {
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // The name differs from the shared Tiles.css entry, so both sheets are kept
            // and each link has its own ID.
            RegisterStyleSheet(
           "dashboardlayoutcustom",
           "~/Web/UI/Analytics/Resources/Styles/Layout.css");

            Page.ClientScript.RegisterClientScriptInclude(
              "dashboarddesignerjs",
               UrlUtility.GetFingerprint("~/Web/UI/Analytics/Resources/JavaScript/designer.layout.min.js"));
        }
    }
}
