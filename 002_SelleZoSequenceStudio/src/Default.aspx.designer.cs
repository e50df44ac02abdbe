namespace SelleZo.Sequence.Studio
{
    public partial class Default
    {
        protected global::SelleZo.Rad.Web.UI.RadWindowManager ModalWindowManager;

        protected global::System.Web.UI.WebControls.Panel treePanel;

        protected global::SelleZo.Sequence.Studio.Controls.AdministrationTree administrationTree;

        protected global::System.Web.UI.WebControls.Panel framePanel;

        // Declared as HtmlGenericControl: Mono's System.Web has no HtmlIframe (.NET 4.5's <iframe runat="server">).
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl administrationFrame;
    }
}
