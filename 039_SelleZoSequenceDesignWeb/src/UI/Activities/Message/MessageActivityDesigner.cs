/*
 * Designer for the message activity that supplies its wizard by loading the message wizard control
 * through the host's control-loader service, and submits only definition changes with a timeout of
 * 0.
 */
using System.Diagnostics;
using System.Web.UI;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.UI.Activities.Message;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.ServiceModel;

    namespace SelleZo.Sequence.Design.Web.UI.Activities.Message
{
    public class MessageActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // If the loaded control does not derive from ActivityWizardView, this cast throws
            // InvalidCastException.
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/Message/MessageActivityWizard.ascx");
        }


        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
