namespace SelleZo.Sequence.DebuggerVisualizers.Web.UI
{
    public partial class QuickWatchRibbon
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RibbonHeader;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl RibbonEnvironment;
    }
}
