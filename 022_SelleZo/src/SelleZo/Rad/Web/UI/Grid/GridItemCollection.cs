using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// The items of a grid table view of any kind; a grid's data items are taken as such a collection
    /// (the file data designer's field grids count their rows through it).
    /// </summary>
    public class GridItemCollection : IEnumerable<GridItem>
    {
        private readonly List<GridItem> items;

        public GridItemCollection(IEnumerable<GridItem> items)
        {
            this.items = items.ToList();
        }

        public int Count
        {
            get { return items.Count; }
        }

        public GridItem this[int index]
        {
            get { return items[index]; }
        }

        public IEnumerator<GridItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public static explicit operator GridItemCollection(GridDataItemCollection dataItems)
        {
            return new GridItemCollection(dataItems.Cast<GridItem>());
        }
    }
}
