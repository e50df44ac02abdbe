namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Insert mode and the parent row of a detail table. Written from its callers (039's role and
    /// recipient grids, the directory connection wizard's nested grid).
    /// </summary>
    public partial class GridTableView
    {
        /// <summary>The row of the parent table this detail table belongs to; null for the master table.</summary>
        public GridDataItem ParentItem { get; internal set; }

        /// <summary>Shows the table's insert row: sets it in insert mode and binds it again.</summary>
        public void InsertItem()
        {
            IsItemInserted = true;
            Rebind();
        }

        /// <summary>Shows the table's insert row for the given new record.</summary>
        public void InsertItem(object dataItem)
        {
            InsertDataItem = dataItem;
            InsertItem();
        }

        /// <summary>The record the insert row was opened for; null when none was given.</summary>
        internal object InsertDataItem { get; private set; }
    }
}
