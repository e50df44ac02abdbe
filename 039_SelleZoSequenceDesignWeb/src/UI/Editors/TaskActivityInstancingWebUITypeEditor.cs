/*
 * Shows the instancing setting of a message activity as a drop-down that is disabled when the
 * message recipients include a queue.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using System;
    using System.ComponentModel;
    using System.Web.UI.WebControls;

    using SelleZo.Sequence.Activities;

    using WebControls = SelleZo.Sequence.Design.Web.UI.WebControls;

    public class TaskActivityInstancingWebUITypeEditor : WebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new TaskActivityInstancingPropertyGridItem(context);
        }

        private class TaskActivityInstancingPropertyGridItem : WebControls.PropertyGridDropDownItem
        {
            public TaskActivityInstancingPropertyGridItem(ITypeDescriptorContext context) : base(context) { }

            protected override void OnPreRender(EventArgs e)
            {
                // Nothing in this method re-enables the drop-down, so when HasQueue is false its
                // Enabled state is left as the base set it.
                if (((IMessageActivity)Instance).Message.Recipients.HasQueue)
                {
                    DropDown.Enabled = false;
                }
                
                base.OnPreRender(e);
            }
        }
    }
}
