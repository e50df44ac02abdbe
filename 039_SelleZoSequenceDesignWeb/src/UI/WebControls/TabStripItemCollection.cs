namespace SelleZo.Sequence.Design.Web.UI.WebControls {
    using System.Collections.ObjectModel;

    /// <summary>
    /// Defines the controls collection for tab items
    /// </summary>
    public class TabStripItemCollection : Collection<TabStripItem> {
        /// <summary>
        /// Tab collection that mirrors each change into the owner's Controls at the same index, and
        /// hooks or unhooks the Command handler.
        /// </summary>
        private TabStrip owner;

        /// <summary>
        /// Initializes a new instance of the <see cref="TabStripItemCollection"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        public TabStripItemCollection(TabStrip owner) {
            this.owner = owner;
        }
        
        /// <summary>
        /// Inserts an item to the <see cref="T:System.Collections.ObjectModel.Collection`1"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The object to insert. The value can be null for reference types.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is less than zero.-or-<paramref name="index"/> is greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.</exception>
        /// <exception cref="T:System.NotSupportedException">The collection is read-only.</exception>
        protected override void InsertItem(int index, TabStripItem item) {
            base.InsertItem(index, item);
            // The list is updated first, then the control, so Count already matches when the owner
            // reads it.
            this.owner.AddTabsStripItem(index, item);
        }

        /// <summary>
        /// Removes the item at the specified index of the <see cref="T:System.Collections.ObjectModel.Collection`1"/>.
        /// </summary>
        /// <param name="index">The zero-based index of the element to remove.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is less than zero.-or-<paramref name="index"/> is equal to or greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.</exception>
        /// <exception cref="T:System.NotSupportedException">The collection is read-only.</exception>
        protected override void RemoveItem(int index) {
            base.RemoveItem(index);
            this.owner.RemoveTabsStripItem(index);
        }

        /// <summary>
        /// Replaces the element at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the element to replace.</param>
        /// <param name="item">The new value for the element at the specified index. The value can be null for reference types.</param>
        /// <exception cref="T:System.ArgumentOutOfRangeException"><paramref name="index"/> is less than zero.-or-<paramref name="index"/> is greater than <see cref="P:System.Collections.ObjectModel.Collection`1.Count"/>.</exception>
        /// <exception cref="T:System.NotSupportedException">The collection is read-only.</exception>
        protected override void SetItem(int index, TabStripItem item) {
            base.SetItem(index, item);
            // Replacing means remove plus add, so the old item loses its handler and the new one
            // gets it.
            this.owner.RemoveTabsStripItem(index);
            this.owner.AddTabsStripItem(index, item);
        }
    }
}
