/*
 * Hosts a wizard form for a data stream, and its only code-behind behavior is reporting that it
 * opens as a wizard window.
 */
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.DataStreams.Design.Views.Dashboards;

namespace SelleZo.Sequence.DataStreams.Design.Views.Dashboards
{
    public partial class DashboardSuiteKPIList : ComponentWizard<DataStream>
    {
        public override SelleZo.Sequence.ComponentModel.WebDesignerWindowType WindowType
        {
            get { return SelleZo.Sequence.ComponentModel.WebDesignerWindowType.WizardWindow; }
        }
    }
}
