namespace SelleZo.Sequence.Studio
{
    public partial class Default
    {
        protected global::SelleZo.Rad.Web.UI.RadWindowManager ModalWindowManager;

        protected global::System.Web.UI.WebControls.Panel treePanel;

        protected global::SelleZo.Sequence.Studio.Controls.AdministrationTree administrationTree;

        protected global::System.Web.UI.WebControls.Panel framePanel;

        protected global::System.Web.UI.HtmlControls.HtmlIframe administrationFrame;
    }
}
