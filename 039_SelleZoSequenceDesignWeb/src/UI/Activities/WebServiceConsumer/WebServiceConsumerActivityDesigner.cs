/*
 * Gives the web service consumer activity its wizard, loaded from a user control path, and submit
 * arguments asking for a definition-only submit with a timeout value of 0.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceConsumer
{
    using SelleZo.Sequence.Data.Modeling;
    using SelleZo.Sequence.Design.Linq;
    using SelleZo.Sequence.Extensions;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Linq.Workflows;
    using SelleZo.Sequence.Runtime;

    public class WebServiceConsumerActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>()
                .LoadControl("~/Web/UI/Activities/WebServiceConsumer/WebServiceConsumerActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
