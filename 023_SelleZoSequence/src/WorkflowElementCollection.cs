/*
 * Holds the child elements of one workflow element, loads them lazily on first access and reports
 * every change both to its own events and to the owner's edit context. The first read through the
 * indexer, Count, Items or enumeration calls EnsureItems, which picks LoadItems or
 * LoadPersistedItems based on the owner's context and persisted flag. Add, Remove, Clear and
 * ReplaceItem share one order: check state, build one event-args object, raise CollectionChanging,
 * change the inner collection, then raise CollectionChanged. Serialization stores the name,
 * comparer and any loaded items; the owner is not stored and must be set again through
 * IWorkflowElementCollection.SetOwner.
 */
using System;
using System.Runtime.Serialization;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Runtime.CompilerServices;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Subclasses supply the inner collection and loading logic through CreateItemsCollection,
    /// LoadItems and LoadPersistedItems; marking a subclass with
    /// IPersistedWorkflowElementCollection makes items owned on add and turns edit-context notices
    /// into per-item Add or Delete.
    /// </summary>
    [Serializable]
    public abstract class WorkflowElementCollection<T>
        : ICollection, IEnumerable, ICollection<T>, IEnumerable<T>, INotifyWorkflowElementCollectionChanging, INotifyWorkflowElementCollectionChanged, ISerializable, IWorkflowElementCollection, IDeserializationCallback
        where T : WorkflowElement
    {
        /// <summary>
        /// Stays null unless passed in; the Comparer property then falls back to
        /// WorkflowElementComparer&lt;T&gt;.Default.
        /// </summary>
        private IEqualityComparer<T> comparer;
        /// <summary>
        /// Set only by the deserialization constructor and cleared again at the end of
        /// OnDeserialization.
        /// </summary>
        private SerializationInfo siInfo;
        private object syncRoot;
        private string qualifiedName;

        /// <summary>
        /// Not serialized, so after deserialization it is null and ValidateOwner throws until
        /// SetOwner runs.
        /// </summary>
        [NonSerialized]
        private WorkflowElement owner;

        /// <summary>
        /// Null until the first load; the null check in EnsureItems is what triggers loading.
        /// </summary>
        private ICollection<T> items;

        /// <summary>
        /// Not serialized, so it resets to false after deserialization unless OnDeserialization
        /// finds stored items.
        /// </summary>
        [NonSerialized]
        private bool isLoaded;

        public WorkflowElementCollection(string qualifiedName, WorkflowElement owner)
            : this(qualifiedName, owner, null)
        {

        }

        public WorkflowElementCollection(string qualifiedName, WorkflowElement owner, IEqualityComparer<T> comparer)
        {
            // The qualified name is passed to the owner's FixUpParentChildRelationship, so an
            // empty one is rejected up front.
            Guard.ArgumentNotNullOrEmpty(nameof(qualifiedName), qualifiedName);

            this.qualifiedName = qualifiedName;
            this.owner = owner;
            this.comparer = comparer;
        }

        /// <summary>
        /// Only stores the info; the values are read in OnDeserialization, after the whole object
        /// graph, including the stored T elements, has been deserialized.
        /// </summary>
        protected WorkflowElementCollection(SerializationInfo info, StreamingContext context)
        {
            this.siInfo = info;
        }

        public T this[int index]
        {
            get
            {
                EnsureItems();

                // The collection is ICollection<T>, so the bound is checked here and ElementAt
                // walks to the position; with 3 items, index 3 or -1 throws.
                if (0 > index || index >= items.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(index));
                }

                return items.ElementAt(index);
            }
        }

        private void EnsureItems()
        {
            // Cheap check outside the lock; isLoaded is checked again inside so that two threads
            // racing on the first access load only once.
            if (Object.ReferenceEquals(items, null))
            {
                ValidateOwner();

                lock (SyncRoot)
                {
                    if (!isLoaded)
                    {
                        // Elements with no context, or not yet persisted, get a fresh collection
                        // from LoadItems; otherwise the subclass can fetch stored children through
                        // LoadPersistedItems.
                        items = owner.Context == null || !owner.IsPersisted
                        ? LoadItems()
                        : LoadPersistedItems();

                        isLoaded = true;

                        // Parent-child fix-up runs only when something was loaded; an empty result
                        // skips it.
                        if (items.Count > 0)
                        {
                            owner.FixUpParentChildRelationship(this.qualifiedName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Used by OnDeserialization and IWorkflowElementCollection.Load to inject a prepared
        /// collection; setting isLoaded stops EnsureItems from loading over it.
        /// </summary>
        private void LoadItems(ICollection<T> items)
        {
            isLoaded = true;
            this.items = items;

            if (this is IPersistedWorkflowElementCollection)
            {
                // Persisted collections own their elements, so each injected item is marked the
                // same way Add marks a new one.
                foreach (T loadedItem in this.items)
                {
                    loadedItem.SetAsOwner();
                }
            }
        }

        public int Count
        {
            get
            {
                EnsureItems();
                return items.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                // A collection without an owner counts as writable, but every mutating method
                // still fails in ValidateOwner.
                if (Object.ReferenceEquals(owner, null))
                {
                    return false;
                }

                return owner.IsReadOnly;
            }
        }

        private void ValidateState()
        {
            ValidateOwner();

            if (this.IsReadOnly)
            {
                throw ThrowUtil.OperationOnReadOnlyItem();
            }
        }

        private void ValidateOwner()
        {
            if (Object.ReferenceEquals(owner, null))
            {
                throw ThrowUtil.OperationOnWorkflowElementCollectionRequiredOwner();
            }
        }

        public object SyncRoot
        {
            get
            {
                if (syncRoot == null)
                {
                    // CompareExchange publishes only the first object created, so racing threads
                    // all end up locking the same instance.
                    Interlocked.CompareExchange(ref syncRoot, new object(), null);
                }

                return syncRoot;
            }
        }

        public bool IsSynchronized
        {
            // Reports true because the mutating methods take SyncRoot around their changes to the
            // inner collection.
            get { return true; }
        }

        internal string QualifiedName
        {
            get { return qualifiedName; }
        }

        internal WorkflowElement Owner
        {
            get { return owner; }
        }

        protected ICollection<T> Items
        {
            get
            {
                EnsureItems();
                return items;
            }
        }

        #region ICollection<T> Members

        public void Add(T item)
        {
            Guard.ArgumentNotNull(nameof(item), item);
            // Requires an owner that is not read-only; a null item is rejected before this.
            ValidateState();

            if (this is IPersistedWorkflowElementCollection)
            {
                item.SetAsOwner();
            }

            // Count is read before the item is appended, so it is the index the item will get:
            // with 3 items the new one registers at 3.
            owner.RegisterWorkflowElement(item, this, Count);

            WorkflowElementCollectionChangeEventArgs collectionChangedArgs = new WorkflowElementCollectionChangeEventArgs(
                Count, null, item, owner, WorkflowElementCollectionChangeAction.Add);

            // Handlers see the change before it happens; if one throws, the item is not added.
            this.OnCollectionChanging(collectionChangedArgs);

            lock (this.SyncRoot)
            {
                AddItem(item);
            }
            this.OnCollectionChanged(collectionChangedArgs);
        }

        public bool Remove(T item)
        {
            ValidateState();

            // Lookup goes through Comparer, so an item equal to a stored one but not the same
            // instance is still found.
            int removeIndex = this.GetIndexByItem(item);

            if (removeIndex < 0)
            {
                return false;
            }

            // Uses the stored instance, not the argument, so the removal, NotifyRemoved and the
            // event args all refer to the element actually held.
            T removedItem = this[removeIndex];

            WorkflowElementCollectionChangeEventArgs collectionChangedArgs = new WorkflowElementCollectionChangeEventArgs(
                removeIndex, removedItem, null, owner, WorkflowElementCollectionChangeAction.Remove);

            this.OnCollectionChanging(collectionChangedArgs);

            lock (this.SyncRoot)
            {
                RemoveItem(removedItem);
            }

            // Called after the lock is released and before CollectionChanged, so handlers of the
            // changed event see an element that has already been notified.
            removedItem.NotifyRemoved();

            this.OnCollectionChanged(collectionChangedArgs);

            return true;
        }

        public void Clear()
        {
            ValidateState();

            EnsureItems();

            // Index -1 marks a whole-collection removal; the lazy Cast is turned into a list
            // inside the args constructor, so the args still list the old items after ClearItems
            // empties the collection.
            WorkflowElementCollectionChangeEventArgs collectionChangedArgs = new WorkflowElementCollectionChangeEventArgs(
                -1, items.Cast<WorkflowElement>(), null, owner, WorkflowElementCollectionChangeAction.Remove);

            this.OnCollectionChanging(collectionChangedArgs);

            lock (this.SyncRoot)
            {
                ClearItems();
            }

            this.OnCollectionChanged(collectionChangedArgs);
        }

        public IEnumerator<T> GetEnumerator()
        {
            EnsureItems();
            return items.GetEnumerator();
        }

        public bool Contains(T item)
        {
            EnsureItems();
            return items.Contains(item, this.Comparer);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Copies a snapshot taken by ToArray; the destination must have room for Count
            // elements from arrayIndex.
            Array.Copy(this.Items.ToArray(), 0, array, arrayIndex, this.Count);
        }

        #endregion

        internal virtual bool ReplaceItem(WorkflowElement oldItem, WorkflowElement newItem)
        {
            Guard.ArgumentNotNull(nameof(oldItem), oldItem);
            Guard.ArgumentNotNull(nameof(newItem), newItem);

            ValidateState();

            // The cast throws InvalidCastException when oldItem is a WorkflowElement of another
            // type.
            int oldItemIndex = GetIndexByItem((T)oldItem);

            if (oldItemIndex < 0)
            {
                return false;
            }

            // Replacing in place needs positional access; collections that are not IList<T> end in
            // NotSupportedException.
            if (this.Items is IList<T>)
            {
                WorkflowElementCollectionChangeEventArgs collectionChangedArgs = new WorkflowElementCollectionChangeEventArgs(
                    oldItemIndex, oldItem, newItem, owner, WorkflowElementCollectionChangeAction.Replace);

                this.OnCollectionChanging(collectionChangedArgs);

                // The new element is registered at the old one's index, and RemoveAt then Insert
                // at the same index keeps its position: replacing the item at 1 in [a,b,c] gives
                // [a,new,c].
                owner.RegisterWorkflowElement(newItem, this, oldItemIndex);
                newItem.FixUpParentChildRelationship();

                var access = this.Items as IList<T>;
                access.RemoveAt(oldItemIndex);
                access.Insert(oldItemIndex, (T)newItem);

                this.OnCollectionChanged(collectionChangedArgs);

                return true;
            }

            throw ThrowUtil.NotSupportedException();
        }

        /// <summary>
        /// Subclasses may override these three hooks; the public methods call them while holding
        /// SyncRoot.
        /// </summary>
        protected virtual void AddItem(T item)
        {
            EnsureItems();

            items.Add(item);
        }

        protected virtual void RemoveItem(T item)
        {
            EnsureItems();

            items.Remove(item);
        }

        protected virtual void ClearItems()
        {
            EnsureItems();

            items.Clear();
        }

        public event WorkflowElementCollectionChangeEventHandler CollectionChanging;

        public event WorkflowElementCollectionChangeEventHandler CollectionChanged;

        protected virtual void OnCollectionChanging(WorkflowElementCollectionChangeEventArgs e)
        {
            if (CollectionChanging != null)
            {
                CollectionChanging(this, e);
            }

            // Local handlers run first; only an owner whose context is an IWorkflowEditContext is
            // told about the change as well.
            IWorkflowEditContext context = owner.Context as IWorkflowEditContext;

            if (context != null)
            {
                owner.EnsureContext();
                WorkflowElementChangingEventArgs args = null;

                // Persisted collections report the items themselves: Add for additions, Delete for
                // every other action, including Replace. Other collections report a Modify of
                // owner.Owner.
                if (this is IPersistedWorkflowElementCollection)
                {
                    if (e.Action == WorkflowElementCollectionChangeAction.Add)
                    {
                        args = new WorkflowElementChangingEventArgs(e.AddedItems, WorkflowElementChangeAction.Add);
                    }
                    else
                    {
                        args = new WorkflowElementChangingEventArgs(e.DeletedItems, WorkflowElementChangeAction.Delete);
                    }
                }
                else
                {
                    args = new WorkflowElementChangingEventArgs(owner.Owner, WorkflowElementChangeAction.Modify);
                }

                context.NotifyWorkflowElementChanging(args);
            }
        }

        protected virtual void OnCollectionChanged(WorkflowElementCollectionChangeEventArgs e)
        {
            if (CollectionChanged != null)
            {
                CollectionChanged(this, e);
            }

            // After the local handlers, a collection without an owner has no context to notify and
            // stops here.
            if (owner == null)
            {
                return;
            }

            IWorkflowEditContext context = owner.Context as IWorkflowEditContext;

            if (context != null)
            {
                WorkflowElementChangedEventArgs args = null;

                if (this is IPersistedWorkflowElementCollection)
                {
                    if (e.Action == WorkflowElementCollectionChangeAction.Add)
                    {
                        args = new WorkflowElementChangedEventArgs(e.AddedItems, WorkflowElementChangeAction.Add);
                    }
                    else
                    {
                        args = new WorkflowElementChangedEventArgs(e.DeletedItems, WorkflowElementChangeAction.Delete);
                    }
                }
                else
                {
                    args = new WorkflowElementChangedEventArgs(owner.Owner, WorkflowElementChangeAction.Modify);
                }

                context.NotifyWorkflowElementChanged(args);
            }
        }

        /// <summary>
        /// Default inner store is a List&lt;T&gt;, which lets ReplaceItem work; an override that
        /// returns no IList&lt;T&gt; makes Replace unsupported.
        /// </summary>
        protected virtual ICollection<T> CreateItemsCollection()
        {
            return new List<T>();
        }

        protected virtual ICollection<T> LoadPersistedItems()
        {
            return this.LoadItems();
        }

        protected virtual ICollection<T> LoadItems()
        {
            return this.CreateItemsCollection();
        }

        /// <summary>
        /// Linear scan in enumeration order using Comparer; for [a,b,c] and an item equal to b it
        /// returns 1, and -1 when nothing matches.
        /// </summary>
        protected virtual int GetIndexByItem(T item)
        {
            EnsureItems();

            int index = 0;

            var comparer = this.Comparer;

            foreach (var itm in items)
            {
                if (comparer.Equals(itm, item))
                {
                    return index;
                }

                ++index;
            }

            return -1;
        }

        protected virtual IEqualityComparer<T> Comparer
        {
            get
            {
                if (comparer == null)
                {
                    return WorkflowElementComparer<T>.Default;
                }

                return comparer;
            }
        }

        /// <summary>
        /// The non-generic copy throws from Array.Copy if the destination's element type cannot
        /// hold T.
        /// </summary>
        void ICollection.CopyTo(Array array, int arrayIndex)
        {
            Array.Copy(this.Items.ToArray(), 0, array, arrayIndex, this.Count);
        }

        WorkflowElement IWorkflowElementCollection.Owner
        {
            get { return this.Owner; }
        }

        string IWorkflowElementCollection.QualifiedName
        {
            get { return this.QualifiedName; }
        }

        bool IWorkflowElementCollection.IsLoaded
        {
            get { return isLoaded; }
        }

        IEnumerable IWorkflowElementCollection.CreateInnerCollection()
        {
            return CreateItemsCollection();
        }

        WorkflowElement IWorkflowElementCollection.this[int index]
        {
            get { return this[index]; }
        }

        /// <summary>
        /// Forces the lazy load without reading any items.
        /// </summary>
        void IWorkflowElementCollection.Load()
        {
            EnsureItems();
        }

        void IWorkflowElementCollection.Load(IEnumerable items)
        {
            // The argument must be an ICollection<T>; anything else fails the cast.
            this.LoadItems((ICollection<T>)items);
        }

        void IWorkflowElementCollection.SetOwner(WorkflowElement owner)
        {
            this.owner = owner;
        }

        bool IWorkflowElementCollection.Replace(WorkflowElement oldItem, WorkflowElement newItem)
        {
            // Unlike Add, Remove and Clear, the whole replace, including its events and owner
            // registration, runs inside the lock.
            lock (this.SyncRoot)
            {
                return ReplaceItem(oldItem, newItem);
            }
        }

        bool IWorkflowElementCollection.Contains(WorkflowElement item)
        {
            return Contains((T)item);
        }

        void IWorkflowElementCollection.Add(WorkflowElement item)
        {
            Add((T)item);
        }

        void IWorkflowElementCollection.Clear()
        {
            Clear();
        }

        bool IWorkflowElementCollection.Remove(WorkflowElement item)
        {
            return Remove((T)item);
        }

        int IWorkflowElementCollection.GetIndexByItem(WorkflowElement item)
        {
            return GetIndexByItem((T)item);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// If the class keeps internal state, this method should be overriden
        /// to persist that state as custom objects in the serialization stream.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            Guard.ArgumentNotNull(nameof(info), info);

            info.AddValue("QualifiedName", qualifiedName);

            // Always written, even when null, so two entries are always present.
            info.AddValue("Comparer", comparer, typeof(IEqualityComparer<T>));

            // Items that were never loaded are not written, so the deserialized collection stays
            // unloaded and loads lazily again.
            if (items == null)
            {
                return;
            }

            // nameof(items.Count) gives the key "Count"; with items present the info holds four
            // entries, which OnDeserialization detects through MemberCount.
            info.AddValue(nameof(items.Count), items.Count);
            info.AddValue("Items", items.ToArray(), typeof(T[]));
        }

        public virtual void OnDeserialization(object sender)
        {
            if (siInfo != null)
            {
                qualifiedName = (string)siInfo.GetValue("QualifiedName", typeof(string));

                comparer = (IEqualityComparer<T>)siInfo.GetValue("Comparer", typeof(IEqualityComparer<T>));

                // More than the two always-written entries means items were stored; with exactly
                // two, items stays null.
                if (siInfo.MemberCount > 2)
                {
                    int count = (int)siInfo.GetValue(nameof(items.Count), typeof(int));

                    var newItems = this.CreateItemsCollection();
                    var storedItems = (T[])siInfo.GetValue("Items", typeof(T[]));
                    for (int i = 0; i < storedItems.Length; i++)
                    {
                        newItems.Add(storedItems[i]);
                    }
                    // Goes through LoadItems so the restored collection counts as loaded and
                    // persisted subclasses re-mark ownership.
                    this.LoadItems(newItems);
                }

                // Cleared so a repeated callback does not reload.
                siInfo = null;
            }
        }
    }
}
