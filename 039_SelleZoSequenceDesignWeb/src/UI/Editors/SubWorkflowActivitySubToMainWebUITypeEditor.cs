/*
 * Opens the activity-details window for a sub-workflow activity from the property grid, set to
 * details page index 2. After the base pre-render, OnPreRender disables the open button when no
 * sub-workflow is loaded for the activity.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;

    public class SubWorkflowActivitySubToMainWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new ActivityDetailsPropertyGridWindowOpenItem(context);
        }
        private class ActivityDetailsPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            public ActivityDetailsPropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                Activities.ActivityDetailsOpenWindowOptions options =
                    new Activities.ActivityDetailsOpenWindowOptions((Activity)context.Instance, this);
                // The main-to-sub editor opens the same window with index 1.
                options.DetailsPageIndex = 2;
                OpenWindowOptions = options;
            }

            protected override void OnPreRender(EventArgs e)
            {
                // Base pre-render runs first here, so the disabling below is the last change made
                // to the button in this step.
                base.OnPreRender(e);
                SelleZo.Sequence.Activities.SubWorkflowActivity activity = Instance as SelleZo.Sequence.Activities.SubWorkflowActivity;
                if (activity != null)
                {
                    WorkflowReference workflowReference = activity.SubWorkflowRef;
                    // The details window is not offered when the activity has no sub-workflow
                    // reference or the reference holds no workflow.
                    if (workflowReference == null || workflowReference.Workflow == null)
                    {
                        // If OpenWindowButton is not an HtmlInputButton, the button stays enabled.
                        HtmlInputButton openWindowButton = OpenWindowButton as HtmlInputButton;
                        if (openWindowButton != null)
                        {
                            openWindowButton.Disabled = true;
                        }
                    }
                }
            }
        }
    }
}
