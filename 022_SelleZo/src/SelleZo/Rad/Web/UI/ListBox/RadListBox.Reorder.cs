using System;
using System.Collections.Generic;

namespace SelleZo.Rad.Web.UI
{
    public delegate void RadListBoxEventHandler(object sender, RadListBoxEventArgs e);

    public delegate void RadListBoxReorderingEventHandler(object sender, RadListBoxReorderingEventArgs e);

    public delegate void RadListBoxDeletingEventHandler(object sender, RadListBoxDeletingEventArgs e);

    /// <summary>The items an operation of the list box worked on.</summary>
    public class RadListBoxEventArgs : EventArgs
    {
        public RadListBoxEventArgs(IList<RadListBoxItem> items)
        {
            Items = items;
        }

        public IList<RadListBoxItem> Items { get; private set; }
    }

    /// <summary>Items about to move by Offset places (positive: down); Cancel keeps them where they are.</summary>
    public class RadListBoxReorderingEventArgs : RadListBoxEventArgs
    {
        public RadListBoxReorderingEventArgs(IList<RadListBoxItem> items, int offset)
            : base(items)
        {
            Offset = offset;
        }

        public int Offset { get; private set; }

        public bool Cancel { get; set; }
    }

    /// <summary>Items about to be deleted; Cancel keeps them.</summary>
    public class RadListBoxDeletingEventArgs : RadListBoxEventArgs
    {
        public RadListBoxDeletingEventArgs(IList<RadListBoxItem> items)
            : base(items)
        {
        }

        public bool Cancel { get; set; }
    }

    /// <summary>Moving items up and down (AllowReorder) and deleting them (AllowDelete), with their events.</summary>
    public partial class RadListBox
    {
        public event RadListBoxReorderingEventHandler Reordering;

        public event RadListBoxEventHandler Reordered;

        public event RadListBoxDeletingEventHandler Deleting;

        public event RadListBoxEventHandler Deleted;

        /// <summary>
        /// Moves the items by offset places (kept within the list); false when a Reordering handler cancelled.
        /// The items are read before they move, so a handler sees their old indexes.
        /// </summary>
        public bool Reorder(IList<RadListBoxItem> reordered, int offset)
        {
            var reordering = new RadListBoxReorderingEventArgs(reordered, offset);
            Reordering?.Invoke(this, reordering);
            if (reordering.Cancel)
                return false;

            foreach (RadListBoxItem item in reordered)
            {
                int index = item.Index;
                if (index < 0)
                    continue;
                int target = Math.Max(0, Math.Min(Items.Count - 1, index + offset));
                Items.RemoveAt(index);
                Items.Insert(target, item);
            }
            Reordered?.Invoke(this, new RadListBoxEventArgs(reordered));
            return true;
        }

        /// <summary>Takes the items out of the list; false when a Deleting handler cancelled.</summary>
        public bool Delete(IList<RadListBoxItem> deleted)
        {
            var deleting = new RadListBoxDeletingEventArgs(deleted);
            Deleting?.Invoke(this, deleting);
            if (deleting.Cancel)
                return false;

            foreach (RadListBoxItem item in deleted)
                item.Remove();
            Deleted?.Invoke(this, new RadListBoxEventArgs(deleted));
            return true;
        }
    }
}
