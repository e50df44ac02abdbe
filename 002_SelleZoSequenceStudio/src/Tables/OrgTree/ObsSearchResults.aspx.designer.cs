namespace SelleZo.Sequence.Studio.Tables.OrgTree
{
	public partial class ObsSearchResults
	{
		protected global::SelleZo.Sequence.Forms.Web.UI.Controls.Grid SearchResultsGrid;

		protected global::System.Web.UI.WebControls.ObjectDataSource dataSource;
	}
}
