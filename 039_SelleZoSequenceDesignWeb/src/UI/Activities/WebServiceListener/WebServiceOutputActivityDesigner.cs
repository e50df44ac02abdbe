/*
 * Sealed designer for the web service output activity: it loads the output wizard user control
 * through the host's control loader and asks for definition-only submits with a zero timeout.
 */
using System.Web.Services;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.BuiltInCommands;
using SelleZo.Sequence.Design.Web.UI.Designers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.WebServiceListener
{
    public sealed class WebServiceOutputActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The loaded control must be an ActivityWizardView, or the cast throws.
            return (ActivityWizardView)this.Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/WebServiceListener/WebServiceOutputActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;

            timeout = 000;
        }
    }
}
