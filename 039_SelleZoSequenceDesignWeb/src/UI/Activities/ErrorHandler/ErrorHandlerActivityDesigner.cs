/*
 * Supplies the error handler wizard control through the host's control loader. When changes are
 * submitted, it asks for definition-only submission with a timeout of zero.
 */
using SelleZo.Sequence.Design.Web.UI.Services;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.ErrorHandler
{
    public class ErrorHandlerActivityDesigner : ActivityDesigner
    {


        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/ErrorHandler/ErrorHandlerActivityWizard.ascx");
        }
        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }

    }
}
