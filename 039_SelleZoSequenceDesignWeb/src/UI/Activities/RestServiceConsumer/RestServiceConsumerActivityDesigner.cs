/*
 * Designer for the REST service consumer activity: it loads the activity's wizard user control
 * through the host's control loader and reports the options used when the edit context submits
 * changes.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.RestServiceConsumer
{
    public class RestServiceConsumerActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The cast requires the loaded control to be an ActivityWizardView, otherwise it
            // throws InvalidCastException.
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/RestServiceConsumer/RestServiceConsumerActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            // Only the definition is submitted, and the timeout is reported as zero.
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;

            timeout = 000;
        }
    }
}
