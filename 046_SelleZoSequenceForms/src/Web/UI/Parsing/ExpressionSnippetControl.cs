/*
 * Renders a <%= {…} %> snippet, evaluating the trimmed code anew on every render, with no data
 * item and nothing kept in view state.
 */
using System;
using System.Web.UI;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Parsing
{
    [ToolboxItem(false)]
    public class ExpressionSnippetControl : CodeControl
    {
        public ExpressionSnippetControl()
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            object o = FormTemplateControl.GetFormTemplateControl(this).EvaluateExpression(this, Code.Trim(), Line);
            writer.Write(Convert.ToString(o));
        }
    }
}
