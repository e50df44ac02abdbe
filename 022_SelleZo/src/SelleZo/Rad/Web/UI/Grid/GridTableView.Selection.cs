/*
 * Walks the view's Items in order and keeps those whose Selected flag is set, returning an empty
 * array when none are.
 */
using System.Collections.Generic;

namespace SelleZo.Rad.Web.UI
{
    public partial class GridTableView
    {
        /// <summary>The view's selected rows, in their order.</summary>
        public GridDataItem[] GetSelectedItems()
        {
            List<GridDataItem> selected = new List<GridDataItem>();
            foreach (GridDataItem item in Items)
            {
                if (item.Selected)
                {
                    selected.Add(item);
                }
            }
            return selected.ToArray();
        }
    }
}
