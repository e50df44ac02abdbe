using System.ComponentModel;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Extensions.Forms.Core;
using SelleZo.Sequence.Design.Web.UI.WebControls;
using SelleZo.Sequence.Forms.Core;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    /// <summary>
    /// Represents the design-time editor for the form template of an <see cref="Activity" />.
    /// </summary>
    public class ActivityFormTemplateWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Represents the <see cref="PropertyGridWindowOpenItem" /> for <see cref="IWebComponentWizardDesigner"/> of the <see cref="Activity" />.
        /// </summary>
        private class ActivityFormTemplatePropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ActivityFormTemplatePropertyGridWindowOpenItem" /> class.
            /// </summary>
            /// <param name="context">The context.</param>
            public ActivityFormTemplatePropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                // The form template dialog finds the activity through workflowId and activityId
                // alone.
                FormTemplateOpenWindowOptions openWindowOptions = new FormTemplateOpenWindowOptions(this);

                Activity activity = (Activity)context.Instance;
                // The activity must belong to a workflow, because Workflow is dereferenced here.
                openWindowOptions.QueryString.Add("workflowId", activity.Workflow.Id.ToString());
                openWindowOptions.QueryString.Add("activityId", activity.Id.ToString());

                OpenWindowOptions = openWindowOptions;
            }
        }

        /// <summary>
        /// Creates the value control.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <returns>The control.</returns>
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new ActivityFormTemplatePropertyGridWindowOpenItem(context);
        }

    }
}
