/*
 * Designer for the WCF service consumer activity: it returns the wizard user control loaded from
 * its virtual path through the host's IControlLoaderService, and reports DefinitionOnly submit
 * options with a zero timeout.
 */
using System.CodeDom;
using System.ServiceModel;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.CodeGeneration;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WcfServiceConsumer
{
    public class WcfServiceConsumerActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The cast requires the loaded control to be an ActivityWizardView, otherwise it
            // throws InvalidCastException.
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/WcfServiceConsumer/WcfServiceConsumerActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;

            timeout = 000;
        }
    }
}
