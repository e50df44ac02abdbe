/*
 * Supplies the built-in command wizard control through the host's control loader. When changes are
 * submitted, it asks for definition-only submission with a timeout of zero.
 */
using SelleZo.Sequence.Design.Web.UI.Services;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.BuiltInCommand
{
    public class BuiltInCommandActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/BuiltInCommand/BuiltInCommandActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
