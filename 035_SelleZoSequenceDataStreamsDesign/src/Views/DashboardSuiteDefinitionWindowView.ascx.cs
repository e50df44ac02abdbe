/*
 * Designer window view for a Dashboard component. After the base pre-render it writes the
 * dashboard's id and name into top.SEQDT.host, but only while the document window is the active
 * one.
 */
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.DataStreams.Design.Views
{
    public class DashboardDefinitionWindowView : ComponentDesignerWindowView<Dashboard>
    {
        protected ApplicationWindow ApplicationWindow;

        public override ApplicationWindow Window
        {
            get { return ApplicationWindow; }
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);

            var activeWindow = Window.ActiveWindow;

            // No script is emitted when no window is active or another window is active. The key
            // is scoped to this control's type, so one registration per request is kept.
            if (activeWindow != null && activeWindow.Name == "DocumentWindow")
            {
                Page.ClientScript.RegisterStartupScript(
                    this.GetType(),
                    "AnalyticsDashboardsSetup",
                    @"
top.SEQDT.host.dashboardId = " + JsUtil.EncloseJsValueString(Component.Id.ToString()) + @";
top.SEQDT.host.dashboardName = " + JsUtil.EncloseJsValueString(Component.Name) + @";
",
                true);
            }
        }
    }
}
