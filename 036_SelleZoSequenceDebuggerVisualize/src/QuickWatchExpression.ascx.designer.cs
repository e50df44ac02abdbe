namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatchExpression
    {
        protected global::System.Web.UI.WebControls.TextBox ExpressionTextBox;
    }
}
