/*
 * Supplies the design-time parts for a sub-workflow activity: its wizard view, loaded from a user
 * control path, and the submit arguments, which ask for a definition-only submit with a timeout
 * value of 0.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.SubWorkflow
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Linq;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Linq.Workflows;
    using SelleZo.Sequence.Runtime;

    public class SubWorkflowActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/SubWorkflow/SubWorkflowActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
