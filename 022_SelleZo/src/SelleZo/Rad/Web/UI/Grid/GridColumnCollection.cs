using System.Collections.ObjectModel;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The declared columns of a table view; a column added here belongs to that view.
    /// </summary>
    public partial class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridTableView owner;

        public GridColumnCollection(GridTableView owner)
        {
            this.owner = owner;
        }

        /// <summary>The column of that unique name; a name no column has is an error (FindByUniqueNameSafe gives null).</summary>
        public GridColumn FindByUniqueName(string uniqueName)
        {
            GridColumn column = FindByUniqueNameSafe(uniqueName);
            if (column == null)
            {
                throw new GridException(string.Format("Cannot find a column with UniqueName '{0}'", uniqueName));
            }
            return column;
        }

        public GridColumn FindByUniqueNameSafe(string uniqueName)
        {
            foreach (GridColumn column in this)
            {
                if (column.UniqueName == uniqueName)
                {
                    return column;
                }
            }
            return null;
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.Owner = owner;
            base.InsertItem(index, item);
            owner.ResetRenderColumns();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
            owner.ResetRenderColumns();
        }
    }

    /// <summary>The detail tables of a table view.</summary>
    public partial class GridTableViewCollection : Collection<GridTableView>
    {
        private readonly GridTableView owner;

        public GridTableViewCollection(GridTableView owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, GridTableView item)
        {
            if (owner != null)
            {
                item.ParentTableView = owner;
                item.OwnerGrid = owner.OwnerGrid;
            }
            base.InsertItem(index, item);
        }
    }
}
