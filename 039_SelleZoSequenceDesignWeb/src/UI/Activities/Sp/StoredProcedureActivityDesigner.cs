/*
 * Gives the stored procedure activity its designer: the wizard control is loaded from a fixed
 * .ascx path through the host's control loader service, and changes are submitted as
 * DefinitionOnly with a timeout of 0.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Sp
{

    public class StoredProcedureActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/Sp/StoredProcedureActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }

}
