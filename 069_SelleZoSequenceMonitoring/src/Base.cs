using System;
using System.Collections;
using System.Collections.Generic;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// Base of the small monitoring items (titles, texts, parameters, captions): an item that
    /// tells its list when it changes, and orders itself against items of its kind.
    /// </summary>
    [Serializable]
    public abstract class Base<T> : IComparable<T>, IComparable
    {
        /// <summary>
        /// Raised after a property of the item changed.
        /// </summary>
        public event EventHandler<EventArgs> OnChanged;

        protected void OnChange(EventArgs e)
        {
            EventHandler<EventArgs> handler = OnChanged;
            if (handler != null)
                handler(this, e ?? EventArgs.Empty);
        }

        public abstract int CompareTo(T other);

        int IComparable.CompareTo(object obj)
        {
            return CompareTo((T)obj);
        }
    }

    /// <summary>
    /// A list of monitoring items that raises <see cref="Change"/> when it or one of its items
    /// changes.
    /// </summary>
    [Serializable]
    public abstract class BaseList<T> : IEnumerable<T> where T : Base<T>
    {
        protected List<T> list = new List<T>();

        /// <summary>
        /// Raised when an item is added or removed, or an item of the list changed.
        /// </summary>
        public event EventHandler<EventArgs> Change;

        public int Count
        {
            get { return list.Count; }
        }

        public virtual T this[int index]
        {
            get { return list[index]; }
        }

        public void Clear()
        {
            list.Clear();
            OnChange(null);
        }

        protected void OnChange(EventArgs e)
        {
            EventHandler<EventArgs> handler = Change;
            if (handler != null)
                handler(this, e ?? EventArgs.Empty);
        }

        /// <summary>
        /// Handler the items' changes are routed to: a changed item changes the list.
        /// </summary>
        protected void ChangeProp(object sender, EventArgs e)
        {
            OnChange(e);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
