namespace SelleZo.Sequence.Studio
{
    public partial class SolutionListDashboard
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl addSolution;

        protected global::System.Web.UI.WebControls.LinkButton deleteSelectedItems;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl deleteSelectedItemsDiv;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl deleteItems;

        protected global::System.Web.UI.HtmlControls.HtmlInputText searchTextBox;

        protected global::SelleZo.Sequence.Studio.Administration.ListDashboard ListDashboard;
    }
}
