/*
 * Returns the wizard view for activities by loading a user control through the host's
 * IControlLoaderService and casting it to ActivityWizardView.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Design.Web
{
    public class ActivityDesigner : WorkflowElementDesigner<Activity>
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The cast throws InvalidCastException if the loaded control is not an
            // ActivityWizardView.
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/DefaultActivityWizard.ascx"); 
        }
    }
}
