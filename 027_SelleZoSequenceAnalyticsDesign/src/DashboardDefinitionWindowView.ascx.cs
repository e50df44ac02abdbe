/*
 * Designer view typed to the Dashboard component, exposing an ApplicationWindow control field that
 * the matching markup fills in.
 */
using SelleZo.Sequence.Analytics;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Shell;
using SelleZo.Sequence.Repository;

namespace SelleZo.Sequence.Analytics.Design
{
    public class DashboardDefinitionWindowView : ComponentDesignerView<Dashboard>
    {

        protected ApplicationWindow ApplicationWindow;

        public override void SaveTo(Dashboard component)
        {
        }
    }
}
