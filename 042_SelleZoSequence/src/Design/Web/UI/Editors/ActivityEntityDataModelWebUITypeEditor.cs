using System.ComponentModel;

using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Design.Web.UI.Extensions;
using SelleZo.Sequence.Design.Web.UI.Extensions.DataModel;
using SelleZo.Sequence.Design.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    /// <summary>
    /// Represents the design-time editor for a <see cref="EntityDataModel" />.
    /// </summary>
    public class ActivityEntityDataModelWebUITypeEditor : WebUITypeEditor
    {
        /// <summary>
        /// Represents the <see cref="PropertyGridWindowOpenItem" /> for <see cref="IWebComponentWizardDesigner"/> of the <see cref="Activity" />.
        /// </summary>
        private class ActivityDataModelPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="ActivityDataModelPropertyGridWindowOpenItem" /> class.
            /// </summary>
            /// <param name="context">The context of the editor.</param>
            public ActivityDataModelPropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                // The dialog finds the activity through workflowId and activityId. "property"
                // tells it which member it is editing.
                EntityDataModelOpenWindowOptions openWindowOptions = new EntityDataModelOpenWindowOptions(this);

                Activity activity = (Activity)context.Instance;
                // The activity must belong to a workflow, because Workflow is dereferenced here.
                openWindowOptions.QueryString.Add("workflowId", activity.Workflow.Id.ToString());
                openWindowOptions.QueryString.Add("activityId", activity.Id.ToString());
                openWindowOptions.QueryString.Add("property", "DataModel");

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
            return new ActivityDataModelPropertyGridWindowOpenItem(context);
        }
    }
}
