/*
 * Supplies the property-grid value control for an activity property: a window-open item whose
 * constructor sets activity-details window options built from the edited object.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System.ComponentModel;
    using System.Web.UI;

    public class ActivityDetailsWebUITypeEditor : WebUITypeEditor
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
                // The cast fails unless context.Instance is an Activity, so this editor only suits
                // properties of activities.
                OpenWindowOptions = new Activities.ActivityDetailsOpenWindowOptions((Activity)context.Instance, this);
            }
        }
    }
}
