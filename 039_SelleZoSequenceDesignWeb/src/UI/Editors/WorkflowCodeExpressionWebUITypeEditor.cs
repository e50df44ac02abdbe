/*
 * Variant of the workflow-expression grid item for code expressions. The display part is a Label
 * and the value sits in a hidden multi-line text box. The wizard options built by the base are
 * then flagged to use the code expression editor.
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

    public class WorkflowCodeExpressionWebUITypeEditor : WorkflowExpressionWebUITypeEditor
    {
        public override object CreateValueControl(ITypeDescriptorContext context)
        {
            return new WorkflowCodeExpressionPropertyGridItem(context);
        }

        private class WorkflowCodeExpressionPropertyGridItem : WorkflowExpressionPropertyGridItem
        {
            public WorkflowCodeExpressionPropertyGridItem(ITypeDescriptorContext context) : base(context)
            { }

            protected override Control CreateLabelControl()
            {
                return new Label();
            }

            /// <summary>
            /// MultiLine keeps line breaks in the value. display:none hides the box from view,
            /// though it still posts with the form.
            /// </summary>
            protected override Control CreateValueControl()
            {
                return
                    new TextBox
                    {
                        TextMode = TextBoxMode.MultiLine,
                        Style =
                        {
                            [HtmlTextWriterStyle.Display] = "none"
                        }
                    };
            }

            /// <summary>
            /// The base applies the page's workflow, activity and form, the attribute rules and the
            /// page controller's OnCreated. That hook has therefore already run, and seen
            /// UseCodeExpressionEditor unset, when the flag is switched on here.
            /// </summary>
            protected override WorkflowExpressionWizardOptions CreateOptions()
            {
                var options = base.CreateOptions();
                options.UseCodeExpressionEditor = true;
                return options;
            }
        }
    }
}
