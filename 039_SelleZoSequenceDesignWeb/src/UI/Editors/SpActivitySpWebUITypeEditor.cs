/*
 * Edits a stored-procedure activity in a separate editor window opened from the property grid. The
 * constructor sets the window options, and OnPreRender shows the procedure name as the item text.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using System;
    using System.ComponentModel;
    using System.Web.UI;

    public class SpActivitySpWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new SpActivitySpPropertyGridWindowOpenItem(context);
        }

        private class SpActivitySpPropertyGridWindowOpenItem : PropertyGridWindowOpenItem
        {
            public SpActivitySpPropertyGridWindowOpenItem(ITypeDescriptorContext context)
                : base(context)
            {
                // The cast fails unless the instance is an Activity.
                OpenWindowOptions = new SelleZo.Sequence.Design.Web.UI.Activities.Sp.SpActivityEditorOpenWindowOptions((Activity)context.Instance, this);
            }

            protected override void OnPreRender(EventArgs e)
            {
                // Non-StoredProcedureActivity instances keep their window options but get no text
                // from this item.
                StoredProcedureActivity activity = Instance as StoredProcedureActivity;
                if (activity != null)
                {
                    this.Text = activity.StoredProcedureName;
                }
                base.OnPreRender(e);
            }
        }
    }
}
