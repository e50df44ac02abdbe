/*
 * Keeps a list of toolbar items in step with the owning ToolBar's child controls, applying each
 * insert, removal, replacement and clear to both at the same index.
 */
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Client.Web.UI.Controls
{
    public class ToolBarItemCollection : Collection<ToolBarItem>
    {
        private ToolBar owner;

        internal ToolBarItemCollection(ToolBar owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ToolBarItem item)
        {
            base.InsertItem(index, item);
            // This assumes the owner's Controls hold only these items in the same order; otherwise
            // the indices would point at other controls.
            owner.Controls.AddAt(index, item);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            owner.Controls.RemoveAt(index);
        }

        protected override void SetItem(int index, ToolBarItem item)
        {
            base.SetItem(index, item);

            owner.Controls.RemoveAt(index);
            owner.Controls.AddAt(index, item);
        }

        protected override void ClearItems()
        {
            owner.Controls.Clear();
            base.ClearItems();
        }
    }
}
