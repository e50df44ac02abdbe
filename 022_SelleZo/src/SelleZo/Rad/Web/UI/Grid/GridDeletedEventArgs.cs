using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>A grid row whose record the grid's data source has deleted (ItemDeleted).</summary>
    public class GridDeletedEventArgs : EventArgs
    {
        public GridDeletedEventArgs(GridDataItem item)
        {
            Item = item;
        }

        public GridDataItem Item { get; private set; }
    }

    public delegate void GridDeletedEventHandler(object sender, GridDeletedEventArgs e);
}
