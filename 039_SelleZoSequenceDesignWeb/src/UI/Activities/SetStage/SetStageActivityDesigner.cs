using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Services;

namespace SelleZo.Sequence.Design.Web.UI.Activities.SetStage
{
    /// <summary>
    /// Class that specifies how to look the SetStageActivity.
    /// </summary>
    public class SetStageActivityDesigner : ActivityDesigner
    {
        /// <summary>
        /// Returns the control that will provide the wizard mechanism.
        /// </summary>
        /// <returns>
        /// Instance of a ActivityWizardView object.
        /// </returns>
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // Loads the wizard user control by its fixed application-relative path.
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/SetStage/SetStageActivityWizard.ascx");
        }

        /// <summary>
        /// Gets the submit changes arguments.
        /// </summary>
        /// <param name="options">The options.</param>
        /// <param name="timeout">The timeout.</param>
        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            // Submits both the stored and the in-memory workflow definition; a timeout of zero is
            // passed through as given.
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
