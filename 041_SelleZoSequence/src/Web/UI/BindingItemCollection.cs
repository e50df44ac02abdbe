/*
 * Collection of child binding items that keeps each item's parent pointer in step with membership.
 * Inserted items and replacements get the collection's owner as parent; removed, replaced and
 * cleared items get null.
 */
using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Web.UI
{
    public abstract class BindingItemCollection<T> : Collection<T> where T : BindingItemBase
    {
        #region IInstanceFields

        private BindingItemBase owner;

        #endregion

        #region IConstructors

            internal BindingItemCollection(BindingItemBase owner)
        {
            this.owner = owner;
        }

        #endregion        

         #region Instance Methods

            protected override void InsertItem(int index, T item)
           {
               // The parent is attached before the base insert.
               item.SetParentBindingItem(this.owner);
               base.InsertItem(index, item);
           }

           protected override void SetItem(int index, T item)
           {
               // An item whose Binding resolves to a value, directly or through its parent chain,
               // is refused before anything changes.
               if (item.Binding != null)
                   throw new System.Net.WebException("BindingItemCollection_BindingItemAlreadyBelongToOtherBinding");
                   
               // The outgoing item is detached before the new one takes its slot.
               this.Items[index].SetParentBindingItem(null);
               item.SetParentBindingItem(this.owner);
               base.SetItem(index, item);
           }

           protected override void RemoveItem(int index)
           {
               // Checked up front so an invalid index throws before any item's parent is touched.
               if (0 > index || index >= this.Count)
                   throw new ArgumentOutOfRangeException();
                   
               this.Items[index].SetParentBindingItem(null);

               base.RemoveItem(index);
           }

           protected override void ClearItems()
           {
               // Every item is detached before the base list empties.
               foreach (T bindingItem in this.Items)
                   bindingItem.SetParentBindingItem(null);
                
               base.ClearItems();
           }

               #endregion        
    }
}
