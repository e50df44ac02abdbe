/*
 * Supplies the web designer for the email activity. Its wizard is the EmailActivityWizard user
 * control, loaded by virtual path through the host's control loader service. Submitting changes
 * uses definition-only, fully validated options with a timeout of 0.
 */
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Serialization.Activities;
using System.Web.UI;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence;
using SelleZo.Sequence.Net.Email.Activities;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Net.Email.Design.Web.UI.Activities
{
    /// <summary>
    /// Email activity designer representation
    /// </summary>
    internal sealed class EmailActivityDesigner : ActivityDesigner
    {
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            var service = Host.GetService<IControlLoaderService>();
            // The cast throws InvalidCastException if the loaded control is not an
            // ActivityWizardView.
            return (ActivityWizardView)service.LoadControl(@"~/Web/UI/Net/Email/Activities/EmailActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly | WorkflowEditContextSubmitOptions.FullValidation;
            timeout = 0;
        }
    }
}
