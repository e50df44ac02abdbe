namespace SelleZo.Sequence.Design.Web.UI.CodeEditor
{
    public partial class CodeEditorControl
    {
        protected CodeTextBox RuleConditionEditor;
    }
}
