/*
 * Typed list of ContextMenuItem on CollectionBase. The indexer casts stored entries back, Add
 * appends, and AddAt inserts before index, shifting later items up.
 */
using System.Collections;

namespace SelleZo.Sequence.Design.Web.UI.WebControls
{
    public class ContextMenuItemCollection : CollectionBase
    {
        public ContextMenuItemCollection() { }

        public ContextMenuItem this[int index]
        {
            get { return (ContextMenuItem)this.InnerList[index]; }
            set { this.InnerList[index] = value; }
        }

        public void Add(ContextMenuItem item)
        {
            this.InnerList.Add(item); 
        }

        public void AddAt(int index, ContextMenuItem item)
        {
            this.InnerList.Insert(index, item);
        }
    }
}
