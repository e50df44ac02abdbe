namespace SelleZo.Sequence.Studio
{
    public partial class CategoryListDashboard
    {
        protected global::System.Web.UI.WebControls.LinkButton editCategoryNameImage;

        protected global::System.Web.UI.WebControls.LinkButton saveEditCategoryNameImage;

        protected global::SelleZo.Rad.Web.UI.RadTextBox categoryNameTextBox;

        protected global::System.Web.UI.WebControls.LinkButton addProcessImage;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl addProcessImageDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl addProcessImageSpan;

        protected global::System.Web.UI.WebControls.LinkButton createNewProcess;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl createNewProcessDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl createNewProcessSpan;

        protected global::System.Web.UI.WebControls.LinkButton createChildCategoryNew;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl createChildCategoryNewDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl createChildCategoryNewSpan;

        protected global::System.Web.UI.WebControls.LinkButton deleteSelectedItems;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl deleteSelectedItemsDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl deleteSelectedItemsSpan;

        protected global::System.Web.UI.HtmlControls.HtmlInputText searchTextBox;

        protected global::System.Web.UI.WebControls.Button searchButton;

        protected global::SelleZo.Sequence.Studio.Administration.ListDashboard ListDashboard;
    }
}
