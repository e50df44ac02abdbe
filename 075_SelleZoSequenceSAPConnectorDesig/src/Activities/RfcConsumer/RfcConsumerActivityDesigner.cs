/*
 * Supplies the designer for the RFC consumer activity: it loads the activity's wizard user control
 * through the host's control loader, and it asks that submitted changes cover the definition only,
 * with a timeout of zero.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.SAPConnector.Design.Web.UI.SAP.Activities.RfcConsumer
{
    public class RfcConsumerActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<SelleZo.Sequence.Activity> GetWizardView()
        {
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/SAP/Activities/RfcConsumer/RfcConsumerActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }

    }
}
