namespace SelleZo.Sequence.AppStudio
{
    public partial class Default
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.ScriptManager PageScriptManager;

        protected global::SelleZo.Rad.Web.UI.RadWindowManager ModalWindowManager;

        protected global::SelleZo.Sequence.Design.Web.UI.Shell.ApplicationWindow ApplicationWindow;
    }
}
