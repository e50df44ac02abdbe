namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatch
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::SelleZo.Rad.Web.UI.RadWindowManager ModalWindowManager;
    }
}
