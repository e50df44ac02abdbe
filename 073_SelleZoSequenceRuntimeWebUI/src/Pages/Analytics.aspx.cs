namespace SelleZo.Sequence.Runtime.Web.UI.Pages
{
    using SelleZo.Sequence.Flowtime.Controls;
    using System.Diagnostics.CodeAnalysis;
    using System.Web.UI.WebControls;

    /// <summary>
    /// Analytics page pairing a data stream selector with the dashboard.
    /// </summary>
    public class Analytics : PortalBasePage
    {
        /// <summary>
        /// The data stream selector.
        /// </summary>
        protected DataStreamSelector DataStreamSelector;

        /// <summary>
        /// The analytics dashboard control.
        /// </summary>
        protected AnalyticsDashboardControl AnalyticsDashboardControl;
    }
}
