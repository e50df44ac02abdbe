/*
 * Supplies the wizard view for an assign activity by having the host's control loader service load
 * the assign wizard user control and casting it to ActivityWizardView.
 */
using SelleZo.Sequence.Design.Web.UI.Services;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Services;

namespace SelleZo.Sequence.Design.Web.UI.Activities.Assign
{
    public class AssignActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/Assign/AssignActivityWizard.ascx");
        }
    }
}
