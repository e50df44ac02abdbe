namespace SelleZo.Sequence.Studio
{
    public partial class OrganizationDefault
    {
        protected global::System.Web.UI.HtmlControls.HtmlHead Head2;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::SelleZo.Rad.Web.UI.RadWindowManager ModalWindowManager;

        protected global::System.Web.UI.WebControls.Panel treePanel;

        protected global::System.Web.UI.WebControls.Panel searchPanel;

        protected global::System.Web.UI.WebControls.Panel filterButtonPanel;

        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnSearchFilter;

        protected global::SelleZo.Sequence.Forms.Web.UI.Controls.TextBox searchTextBox;

        protected global::System.Web.UI.WebControls.Panel searchButtonPanel;

        protected global::System.Web.UI.HtmlControls.HtmlInputButton searchButton;

        protected global::System.Web.UI.WebControls.Panel menuItemGroups;

        protected global::System.Web.UI.WebControls.Panel menuItemEmployees;

        protected global::SelleZo.Sequence.Design.Web.UI.OrganizationTree organizationTree;

        protected global::System.Web.UI.WebControls.Panel framePanel;
    }
}
