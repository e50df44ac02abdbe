namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatchObjectView
    {
        protected global::System.Web.UI.WebControls.TextBox __EXPRESSIONVALUE;

        protected global::System.Web.UI.WebControls.Button EvaluateButton;

        protected global::System.Web.UI.WebControls.Button ValidateButton;

        protected global::SelleZo.Rad.Web.UI.RadTreeList ObjectViewTreeList;

        protected global::SelleZo.Sequence.DebuggerVisualizers.Web.UI.Controls.QuickWatchObjectViewMessageControl MessageControl;

        protected global::SelleZo.Rad.Web.UI.RadContextMenu RadContextMenu1;
    }
}
