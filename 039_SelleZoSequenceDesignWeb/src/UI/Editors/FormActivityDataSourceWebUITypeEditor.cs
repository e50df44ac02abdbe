/*
 * Edits a data-bound activity's data source in a separate window opened from the property grid.
 * OnPreRender sets the window options and shows the command text as the item text.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Design.Web.UI.Data;
    using System;
    using System.ComponentModel;
    using System.Web.UI;

    public class FormActivityDataSourceWebUITypeEditor : WebUITypeEditor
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

            /// <summary>
            /// The constructor sets no window options. Only a DataBoundActivity instance gets them
            /// here, and any other instance leaves OpenWindowOptions unset by this class.
            /// </summary>
            protected override void OnPreRender(EventArgs e)
            {
                DataBoundActivity activity = Instance as DataBoundActivity;
                if (activity != null)
                {
                    this.OpenWindowOptions = new FormActivityDataSourceOpenWindowOptions(activity, this);
                    // DataSource is dereferenced directly, so the activity must have a data source
                    // by pre-render.
                    this.Text = activity.DataSource.CommandText;
                }
                base.OnPreRender(e);
            }
        }
    }
}
