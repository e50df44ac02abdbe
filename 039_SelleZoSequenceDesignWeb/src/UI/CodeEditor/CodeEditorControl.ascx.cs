/*
 * User control that declares a CodeTextBox field; its Page_Load does nothing.
 */
using System;

namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class CodeEditorControl : System.Web.UI.UserControl
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
    }
}
