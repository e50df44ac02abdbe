/*
 * Supplies the designer hooks for the SplitOr activity: it opens an edit context on the activity's
 * workflow and returns the matching activity from that context, loads the wizard user control that
 * edits it, and submits changes as definition-only with a zero timeout.
 */
using SelleZo.Sequence;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web.UI.Activities.SplitOr;
using SelleZo.Sequence.Runtime;
namespace SelleZo.Sequence.Design.Web.UI.Activities.SplitOr
{
    /// <summary>
    /// Represents the designer of SplitOr activity.
    /// </summary>
    public class SplitOrActivityDesigner : ActivityDesigner
    {
        /// <summary>
        /// <see cref="WorkflowElementDesigner.RequestEditContext"/>
        /// </summary>
        public override WorkflowEditContext RequestEditContext(out Activity workflowElement)
        {
            // The edit context is requested for the whole workflow that owns the designed
            // activity, not for the activity alone.
            Workflow workflow = WorkflowElement.Workflow;

            WorkflowEditContext context = ((WorkflowElementDesignerHost<Activity>)Host).RequestEditContext(workflow);

            // Looks up the activity by Id inside the context's root workflow, so the caller edits
            // the instance that belongs to the new context rather than the one this designer
            // holds.
            workflowElement = ((Workflow)context.RootWorkflowElement).GetActivity(WorkflowElement.Id);

            return context;
        }

        /// <summary>
        /// <see cref="WorkflowElementDesigner.GetWizardView"/>
        /// </summary>
        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            // The loaded control must derive from ActivityWizardView, or this cast throws.
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/SplitOr/SplitOrActivityWizard.ascx");
        }

        /// <summary>
        /// <see cref="WorkflowElementDesigner.GetSubmitChangesArguments"/>
        /// </summary>
        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
