/*
 * Reuses the workflow-expression grid item and its modal expression wizard, swapping in a Label
 * for the displayed part and a HiddenField for the value.
 */
namespace SelleZo.Sequence.Design.Web.UI.Editors
{
    using SelleZo.Sequence.Activities;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Design.Web.UI.Expressions;
    using SelleZo.Sequence.Design.Web.UI.WebControls;
    using SelleZo.Sequence.Expressions;
    using SelleZo.Sequence.Forms;
    using System.ComponentModel;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public class MultilineWorkflowExpressionWebUITypeEditor : WorkflowExpressionWebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new MultilineWorkflowExpressionPropertyGridItem(context);
        }

        private class MultilineWorkflowExpressionPropertyGridItem : WorkflowExpressionPropertyGridItem
        {
            public MultilineWorkflowExpressionPropertyGridItem(ITypeDescriptorContext context) : base(context)
            { }

            /// <summary>
            /// A Label gives plain, non-editable display text in place of the base label control.
            /// </summary>
            protected override Control CreateLabelControl()
            {
                return new Label();
            }

            /// <summary>
            /// A hidden field keeps the value in the page without offering an editable box.
            /// </summary>
            protected override Control CreateValueControl()
            {
                return new HiddenField();
            }
        }
    }
}
