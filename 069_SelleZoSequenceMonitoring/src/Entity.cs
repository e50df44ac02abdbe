using System;
using System.Collections;
using System.Collections.Generic;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// A stored monitoring item (a tab, a chart) that keeps whether it was added, updated or
    /// deleted since it was loaded, so that its list can write out the changes.
    /// </summary>
    [Serializable]
    public abstract class Entity<T> : IComparable<T>
    {
        private ItemStatus status;

        public ItemStatus Status
        {
            get { return status; }
            internal set { status = value; }
        }

        /// <summary>
        /// A loaded item becomes Updated when it changes; an added or deleted item keeps its
        /// status.
        /// </summary>
        protected void ChangeStatus()
        {
            if (status == ItemStatus.Original)
                status = ItemStatus.Updated;
        }

        protected void ChangeStatus(object sender, EventArgs e)
        {
            ChangeStatus();
        }

        public abstract int CompareTo(T other);
    }

    /// <summary>
    /// A list of stored monitoring items, loaded from the engine's monitoring service on first use.
    /// </summary>
    [Serializable]
    public abstract class EntityList<T> : IEnumerable<T> where T : Entity<T>
    {
        protected List<T> list = new List<T>();

        [NonSerialized]
        private IWorkflowEngine engine;
        private bool isLoaded;

        protected EntityList(IWorkflowEngine engine)
        {
            this.engine = engine;
        }

        protected IWorkflowEngine Engine
        {
            get { return engine ?? WorkflowRuntime.Engine; }
        }

        /// <summary>
        /// The items not deleted.
        /// </summary>
        public int Count
        {
            get
            {
                EnsureItems();
                return list.FindAll(item => item.Status != ItemStatus.Deleted).Count;
            }
        }

        protected void EnsureItems()
        {
            if (!isLoaded)
            {
                // Marked first: the load fills the list through Load, which must not load again.
                isLoaded = true;
                LoadList();
            }
        }

        /// <summary>
        /// Fills the list with the stored items.
        /// </summary>
        protected abstract void LoadList();

        /// <summary>
        /// Adds an item read from the store, unchanged since.
        /// </summary>
        internal void Load(T item)
        {
            item.Status = ItemStatus.Original;
            list.Add(item);
        }

        /// <summary>
        /// Items saved: deleted ones leave the list, the others are unchanged from now on.
        /// </summary>
        internal void ChangesSaved()
        {
            list.RemoveAll(item => item.Status == ItemStatus.Deleted);
            foreach (T item in list)
                item.Status = ItemStatus.Original;
        }

        public IEnumerator<T> GetEnumerator()
        {
            EnsureItems();
            return list.FindAll(item => item.Status != ItemStatus.Deleted).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
