/*
 * A dashboard widget for analytics. It reuses the generic dashboard behaviour, binds to its own
 * client widget name and panel, and adds its own minified script after the base class has
 * registered the shared dashboard and chart scripts.
 */
using System;
using SelleZo.Sequence.Web.Controls;
using SelleZo.Sequence.Extensions;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Flowtime.Controls
{
    #region CLASS DEFINITION
    public class AnalyticsDashboardControl : DashboardControl
    {
        protected Panel DashboardContainerPanel;

        protected override string WidgetFullName
        {
            get { return "$ft.SEQFT.AnalyticsDashboard"; }
        }

        protected override Panel ContainerPanel
        {
            get { return DashboardContainerPanel; }
        }

        #region EVENTS

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            
            // The key "analyticsDashboard" keeps the include to one per page.
            this.Page.ClientScript.RegisterClientScriptInclude("analyticsDashboard", SelleZo.Sequence.Web.Utility.UrlUtility.GetFingerprint(SelleZo.Sequence.Web.Utility.PathUtil.SharedResourcesVirtualPath + "Components/Flowtime/js/analyticsDashboard.min.js"));
        }
        #endregion
    }
    #endregion
}
