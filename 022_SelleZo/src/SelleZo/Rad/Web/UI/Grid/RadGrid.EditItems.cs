using System.Collections.Generic;

namespace SelleZo.Rad.Web.UI
{
    public partial class RadGrid
    {
        /// <summary>The master table's rows now in edit mode, in their order.</summary>
        public List<GridItem> EditItems
        {
            get
            {
                List<GridItem> items = new List<GridItem>();
                foreach (GridDataItem item in MasterTableView.Items)
                {
                    if (item.IsInEditMode)
                    {
                        items.Add(item);
                    }
                }
                return items;
            }
        }
    }
}
