/*
 * Edits an if-else activity's condition in a separate rule-editor window opened from the property
 * grid. OnPreRender sets the window options for that activity and, when a condition exists, shows
 * it as text.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.WebControls;

    public class IfElseActivityBreWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new ActivityDataSourcePropertyGridWindowOpenItem(context);
        }

        private class ActivityDataSourcePropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            public ActivityDataSourcePropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            { }

            protected override void OnPreRender(EventArgs e)
            {
                IfElseActivity activity = Instance as IfElseActivity;
                if (activity != null)
                {
                    this.OpenWindowOptions = new Activities.IfElse.IfElseActivityBreEditorOpenWindowOptions(activity, this);
                    // With a null condition the text stays unchanged, but the window options are
                    // still set, so a condition can be created.
                    if (activity.Condition != null)
                    {
                        // The condition is formatted through the provider of the activity's
                        // context.
                        this.Text = activity.Condition.ToString(activity.Context.Provider);
                    }

                }
                base.OnPreRender(e);
            }
        }
    }
}
