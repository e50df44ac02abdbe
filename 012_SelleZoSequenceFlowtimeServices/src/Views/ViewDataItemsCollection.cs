/*
 * A serializable collection of view data items that forwards every operation to an internal list,
 * so items keep the order in which they were added. The collection data contract names it Items,
 * and each element Item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.Serialization;

namespace SelleZo.Sequence.Flowtime.Services.Views
{
    [CollectionDataContract(Name = "Items", ItemName = "Item")]
    public class ViewDataItemsCollection : ICollection<ViewDataItem>
    {
        #region Constructors

        public ViewDataItemsCollection()
        {
            items = new List<ViewDataItem>();
        }
        #endregion

        #region Members

        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private List<ViewDataItem> items;

        #endregion

        #region ICollection<T> Members

        public void Add(ViewDataItem item)
        {
            items.Add(item);
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// Contains and Remove use ViewDataItem equality, which is reference equality unless the
        /// bag type overrides it.
        /// </summary>
        public bool Contains(ViewDataItem item)
        {
            return items.Contains(item);
        }

        public void CopyTo(ViewDataItem[] array, int arrayIndex)
        {
            items.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get
            {
                return items.Count;
            }
        }

        /// <summary>
        /// Always false; the collection can be changed.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public bool Remove(ViewDataItem item)
        {
            return items.Remove(item);
        }

        #endregion

        #region IEnumerable<T> Members

        public IEnumerator<ViewDataItem> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
