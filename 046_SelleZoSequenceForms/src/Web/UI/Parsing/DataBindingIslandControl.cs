/*
 * Renders a <%# {…} %> snippet. The value is computed only during data binding and kept in view
 * state, so the last bound value is rendered until the next binding; before any binding the
 * control renders an empty string.
 */
using System;
using System.Web.UI;
using System.ComponentModel;

namespace SelleZo.Sequence.Forms.Web.UI.Parsing
{
    [ToolboxItem(false)]
    public class DataBindingIslandControl : CodeControl
    {
        public DataBindingIslandControl()
        {
        }

        public string Text
        {
            get
            {
                object o = ViewState["Text"];
                if (o != null)
                {
                    return (string)o;
                }
                else
                {
                    return String.Empty;
                }
            }
            set
            {
                ViewState["Text"] = value;
            }
        }

        protected override void OnDataBinding(EventArgs e)
        {
            // The trimmed code, braces included, is evaluated with the binding container's data
            // item; a null result becomes an empty string.
            object o = FormTemplateControl.GetFormTemplateControl(this).EvaluateDataBindingExpression(this, Code.Trim(), Line);
            Text = Convert.ToString(o);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write(Text);
        }
    }
}
