/*
 * Opens the activity-details window for a sub-workflow activity from the property grid, set to
 * details page index 1.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.ComponentModel;
    using System.Web.UI;

    public class SubWorkflowActivityMainToSubWebUITypeEditor : WebUITypeEditor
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
                // The sub-to-main editor opens the same window with index 2.
                options.DetailsPageIndex = 1;
                OpenWindowOptions = options;
            }
        }
    }
}
