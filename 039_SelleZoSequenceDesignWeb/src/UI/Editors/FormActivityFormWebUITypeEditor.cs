/*
 * Edits the form of a FormActivity from the property grid through a window-open item. At
 * pre-render it supplies FormActivityFormOpenWindowOptions built from the activity.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.Web.UI;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;
    using Forms = SelleZo.Sequence.Design.Web.UI.Forms;
    using SelleZo.Sequence.Activities;

    public class FormActivityFormWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new ActivityFormPropertyGridWindowOpenItem(context);
        }

        private class ActivityFormPropertyGridWindowOpenItem : WebControls.PropertyGridWindowOpenItem
        {
            public ActivityFormPropertyGridWindowOpenItem(ITypeDescriptorContext context) : base(context) { }

            protected override void OnPreRender(EventArgs e)
            {
                // When the instance is not a FormActivity, OpenWindowOptions keeps whatever value
                // it already had.
                var activity = Instance as FormActivity;

                if (activity != null)
                    OpenWindowOptions = new Forms.FormActivityFormOpenWindowOptions(activity, this);

                base.OnPreRender(e);
            }
        }
    }
}
