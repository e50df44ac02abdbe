namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class Default
    {
        protected CodeTextBox CodeTextBox1;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
