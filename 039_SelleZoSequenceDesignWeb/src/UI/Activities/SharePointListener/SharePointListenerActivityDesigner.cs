/*
 * Provides the design-time entry point for the SharePoint listener activity. It loads the
 * activity's wizard user control through the host's control loader service and tells the host to
 * submit only the workflow definition when changes are saved.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener;
using SelleZo.Sequence.Design.Web.UI.Messaging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SharePointListener
{
    public class SharePointListenerActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The loaded control is cast to ActivityWizardView, so the .ascx at this path must
            // inherit from that type or the cast throws.
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/SharePointListener/SharePointListenerActivityWizard.ascx");
        }

        /// <summary>
        /// Both values are fixed: only the definition is submitted, with a timeout of zero.
        /// </summary>
        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
