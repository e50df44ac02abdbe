/*
 * Edits a dynamic-method activity's bindings through an activity-details window opened from the
 * property grid. The constructor sets the window options from the edited activity. OnPreRender
 * rebuilds them from the current instance and shows the method signature as the item text.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System;
    using System.ComponentModel;
    using System.Web.UI;

    public class DynamicMethodActivityBindingsXmlWebUITypeEditor : WebUITypeEditor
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
                // The cast fails unless the instance is an Activity.
                OpenWindowOptions = new Activities.ActivityDetailsOpenWindowOptions((Activity)context.Instance, this);
            }

            protected override void OnPreRender(EventArgs e)
            {
                IDynamicMethodActivity activity = Instance as IDynamicMethodActivity;
                if (activity != null)
                {
                    // Options are rebuilt here from Instance, so they reflect the object at render
                    // time rather than at construction.
                    this.OpenWindowOptions = new Activities.ActivityDetailsOpenWindowOptions((Activity)activity, this);
                    // Method is read without a null check, so the activity must have a method by
                    // pre-render.
                    this.Text = activity.Method.Signature;
                }
                base.OnPreRender(e);
            }
        }
    }
}
