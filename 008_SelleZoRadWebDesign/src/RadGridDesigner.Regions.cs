using System.Globalization;
using System.Web.UI.Design;
using System.Web.UI.WebControls;

namespace SelleZo.Rad.Web.Design
{
    public partial class RadGridDesigner
    {
        /// <summary>
        /// While the designer binds the grid, marks the master table's header cells with the index
        /// of the designer region GetDesignTimeHtml adds for their column: the columns with a
        /// non-negative OrderIndex, in the same order, so that a click on a header selects its column.
        /// </summary>
        private void Grid_ItemDataBound(object sender, SelleZo.Rad.Web.UI.GridItemEventArgs e)
        {
            if (!(e.Item is SelleZo.Rad.Web.UI.GridHeaderItem) || e.Item.OwnerTableView != Grid.MasterTableView)
            {
                return;
            }
            int regionIndex = 0;
            foreach (SelleZo.Rad.Web.UI.GridColumn col in Grid.MasterTableView.Columns)
            {
                if (col.OrderIndex >= 0)
                {
                    TableCell cell = e.Item[col.UniqueName];
                    if (cell != null)
                    {
                        cell.Attributes[DesignerRegion.DesignerRegionAttributeName] = regionIndex.ToString(CultureInfo.InvariantCulture);
                    }
                    regionIndex++;
                }
            }
        }
    }
}
