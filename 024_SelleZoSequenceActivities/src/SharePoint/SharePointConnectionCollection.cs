using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Activities.SharePoint
{
    /// <summary>
    /// A SharePoint activity's connections. Every change is reported to the activity holding the
    /// collection, so an edit context saves it with the activity.
    /// </summary>
    [Serializable]
    public sealed class SharePointConnectionCollection : Collection<SharePointConnection>
    {
        [NonSerialized]
        private Action changed;

        internal Action Changed
        {
            set { changed = value; }
        }

        protected override void InsertItem(int index, SharePointConnection item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void SetItem(int index, SharePointConnection item)
        {
            base.SetItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            changed?.Invoke();
        }
    }
}
