/*
 * Supplies the switch activity's design-time parts: the wizard view from its user control, a
 * definition-only submit with a timeout value of 0, and an edit context opened for the workflow
 * that contains the activity.
 */
namespace SelleZo.Sequence.Design.Web.UI.Activities.Switch
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Linq;
    using SelleZo.Sequence.Linq;
    using SelleZo.Sequence.Linq.Workflows;
    using SelleZo.Sequence.Runtime;

    public class SwitchActivityDesigner : ActivityDesigner
    {
        /// <summary>
        /// Opens the context on the element's own workflow, then looks the activity up by Id in the
        /// context's root workflow and returns that instance, so callers change the element held by
        /// the returned context.
        /// </summary>
        public override WorkflowEditContext RequestEditContext(out Activity workflowElement)
        {
            Workflow workflow = WorkflowElement.Workflow;
            WorkflowEditContext result = ((WorkflowElementDesignerHost<Activity>)Host).RequestEditContext(workflow);
            workflowElement = ((Workflow)result.RootWorkflowElement).GetActivity(WorkflowElement.Id);
            return result;
        }

        public override IWorkflowElementWizardView<Activity> GetWizardView()
        {
            return (ActivityWizardView)Host.GetService<IControlLoaderService>().LoadControl("~/Web/UI/Activities/Switch/SwitchActivityWizard.ascx");
        }

        public override void GetSubmitChangesArguments(out WorkflowEditContextSubmitOptions options, out int timeout)
        {
            options = WorkflowEditContextSubmitOptions.DefinitionOnly;
            timeout = 0;
        }
    }
}
