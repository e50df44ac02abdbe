using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Internal;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Base of every object of a workflow definition. All values live in a property bag by name;
    /// child elements and collections are values of that bag. An element added to a persisted
    /// collection becomes an owner: a unit stored on its own.
    /// </summary>
    [Serializable]
    public abstract class WorkflowElement
    {
        private IPropertyBag propertyBag;
        private WorkflowElement parent;
        private bool isOwner;

        /// <summary>
        /// Not serialized: a serialized copy (a clone, an element kept in view state) is writable.
        /// </summary>
        [NonSerialized]
        private bool isReadOnly;

        [NonSerialized]
        private WorkflowContext context;

        [NonSerialized]
        private object syncRoot;

        [NonSerialized]
        private WorkflowElementLocalizer localizer;

        protected WorkflowElement()
        {
            this.propertyBag = new PropertyBag();
            Init();
        }

        /// <summary>
        /// A collection's owner is not serialized: a deserialized element (the designer keeps
        /// elements in view state) points its collections back at itself, its bag's values read first.
        /// </summary>
        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext streamingContext)
        {
            propertyBag.OnDeserialization(this);
            foreach (string name in new List<string>(propertyBag.PropertyGetters))
            {
                IWorkflowElementCollection collection = propertyBag.Get(name) as IWorkflowElementCollection;
                if (collection != null)
                {
                    collection.SetOwner(this);
                }
            }
        }

        #region Properties

        internal IPropertyBag PropertyBag
        {
            get { return propertyBag; }
        }

        [Browsable(false)]
        public WorkflowContext Context
        {
            get { return context; }
        }

        [Browsable(false)]
        public WorkflowElement Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// The nearest element, this one included, that is stored on its own.
        /// </summary>
        internal WorkflowElement Owner
        {
            get
            {
                // Without an owner on the way up, the top of the tree stands for it.
                WorkflowElement element = this;
                while (!element.isOwner && element.parent != null)
                {
                    element = element.parent;
                }
                return element;
            }
        }

        /// <summary>
        /// Lock object of this element.
        /// </summary>
        protected internal object SyncRoot
        {
            get
            {
                if (syncRoot == null)
                {
                    System.Threading.Interlocked.CompareExchange(ref syncRoot, new object(), null);
                }
                return syncRoot;
            }
        }

        internal bool IsOwner
        {
            get { return isOwner; }
        }

        [Browsable(false)]
        public bool IsPersisted
        {
            get
            {
                IPersistedPropertyBag bag = propertyBag as IPersistedPropertyBag;
                return bag != null && bag.IsPersisted;
            }
        }

        [Browsable(false)]
        public bool IsReadOnly
        {
            get { return isReadOnly || (parent != null && parent.IsReadOnly); }
        }

        /// <summary>
        /// Key of the element in localization resources: its id, or its name where it has none.
        /// </summary>
        internal virtual string LocalId
        {
            get
            {
                Guid id;
                if (propertyBag.TryGet("Id", out id))
                {
                    return id.ToString();
                }
                return propertyBag.GetString("Name");
            }
        }

        #endregion

        #region Initialization

        /// <summary>
        /// Called once the element holds its values: after construction and after each load.
        /// </summary>
        protected virtual void Init()
        {
        }

        internal void Init(IPropertyBag bag)
        {
            this.propertyBag = bag;
            Init();
        }

        internal void SetAsOwner()
        {
            isOwner = true;
        }

        internal void SetReadOnly()
        {
            isReadOnly = true;
        }

        /// <summary>
        /// Makes a copy of an element of a read-only definition a tree of its own: no parent,
        /// owning its children and collections, and writable with its loaded children.
        /// </summary>
        internal void Detach()
        {
            parent = null;
            SetAsOwner();
            FixUpParentChildRelationship();
            SetWritable();
        }

        private void SetWritable()
        {
            isReadOnly = false;
            foreach (WorkflowElement child in EnumerateChildWorkflowElements(false))
            {
                child.SetWritable();
            }
        }

        /// <summary>
        /// A detached copy of this element: of its own values only, or (deep) of its children too.
        /// </summary>
        public WorkflowElement Clone(bool deep)
        {
            return new WorkflowElementCloner(this).Clone(deep);
        }

        /// <summary>
        /// Attaches this element and every loaded child to the context.
        /// </summary>
        internal void AttachContext(WorkflowContext context)
        {
            WorkflowContext previous = this.context;
            if (isOwner && previous != null && !ReferenceEquals(previous, context))
            {
                previous.OnWorkflowElementDetached(this);
            }
            this.context = context;

            // Entering or leaving an edit context starts or ends editing of the element.
            if (!ReferenceEquals(previous, context))
            {
                if (previous is IWorkflowEditContext)
                {
                    OnEndEdit();
                }
                if (context is IWorkflowEditContext)
                {
                    OnBeginEdit();
                }
            }

            foreach (WorkflowElement child in EnumerateChildWorkflowElements(false))
            {
                child.AttachContext(context);
            }

            // Owners are kept by their context; the hook runs once the whole tree is attached.
            if (context != null)
            {
                if (isOwner)
                {
                    context.OnWorkflowElementAttached(this);
                }
                OnAttached();
            }
        }

        /// <summary>
        /// Takes this element and its loaded children out of their context.
        /// </summary>
        internal void DetachContext()
        {
            AttachContext(null);
        }

        /// <summary>
        /// Takes the context of the parent when this element has none yet.
        /// </summary>
        internal void EnsureContext()
        {
            if (context == null && parent != null)
            {
                parent.EnsureContext();
                context = parent.context;
            }
        }

        #endregion

        #region Values

        protected internal T Get<T>(string propertyName)
        {
            return propertyBag.Get<T>(propertyName);
        }

        protected internal T Get<T>(string propertyName, T defaultValue)
        {
            T value;
            return propertyBag.TryGet(propertyName, out value) ? value : defaultValue;
        }

        protected internal Guid GetGuid(string propertyName)
        {
            return propertyBag.GetGuid(propertyName);
        }

        protected internal int GetInt32(string propertyName)
        {
            return propertyBag.GetInt32(propertyName);
        }

        protected internal string GetString(string propertyName)
        {
            return propertyBag.GetString(propertyName);
        }

        /// <summary>
        /// The value translated for the current localization context, else the element's own.
        /// </summary>
        protected internal T GetLocalized<T>(string propertyName)
        {
            if (localizer == null)
            {
                System.Threading.Interlocked.CompareExchange(ref localizer, new WorkflowElementLocalizer(this), null);
            }
            return localizer.Get<T>(propertyName);
        }

        protected internal U GetOrCreate<U>(string propertyName) where U : class
        {
            return GetOrCreate<U>(propertyName, () => CreateValue<U>(propertyName));
        }

        /// <summary>
        /// A created value is stored without a change notification: a default is not an edit.
        /// </summary>
        protected internal U GetOrCreate<U>(string propertyName, Func<U> creator) where U : class
        {
            U value;
            if (propertyBag.TryGet(propertyName, out value) && value != null)
            {
                return value;
            }

            value = creator();
            propertyBag.Set(propertyName, value);
            AdoptValue(propertyName, value);
            return value;
        }

        private U CreateValue<U>(string propertyName)
        {
            // Collections are built for their owner and named by the property that holds them.
            if (typeof(IWorkflowElementCollection).IsAssignableFrom(typeof(U)))
            {
                // A collection's constructor may be internal to its assembly, as other values' are.
                return (U)Activator.CreateInstance(typeof(U), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, new object[] { propertyName, this }, null);
            }

            return (U)Activator.CreateInstance(typeof(U), true);
        }

        protected internal void Set<T>(string propertyName, T value)
        {
            SetValue(propertyName, value);
        }

        protected internal void Set(string propertyName, object value)
        {
            SetValue(propertyName, value);
        }

        /// <summary>
        /// Rejects edits of read-only elements and reports the owner as modified to an edit context.
        /// </summary>
        private void SetValue(string propertyName, object value)
        {
            if (IsReadOnly)
            {
                throw ThrowUtil.OperationOnReadOnlyItem();
            }

            OnPropertyChanging(propertyName);

            IWorkflowEditContext editContext = context as IWorkflowEditContext;
            if (editContext != null)
            {
                editContext.NotifyWorkflowElementChanging(new WorkflowElementChangingEventArgs(Owner, WorkflowElementChangeAction.Modify));
            }

            propertyBag.Set(propertyName, value);
            AdoptValue(propertyName, value);

            if (editContext != null)
            {
                editContext.NotifyWorkflowElementChanged(new WorkflowElementChangedEventArgs(Owner, WorkflowElementChangeAction.Modify));
            }

            OnPropertyChanged(propertyName);
        }

        private void AdoptValue(string propertyName, object value)
        {
            WorkflowElement element = value as WorkflowElement;
            if (element != null)
            {
                element.SetParent(this);
                if (element.context == null)
                {
                    element.AttachContext(context);
                }
                return;
            }

            IWorkflowElementCollection collection = value as IWorkflowElementCollection;
            if (collection != null)
            {
                collection.SetOwner(this);
            }
        }

        #endregion

        #region Parent and children

        /// <summary>
        /// Runs after the element and its children are attached to a context.
        /// </summary>
        protected virtual void OnAttached()
        {
        }

        /// <summary>
        /// Runs when the element is attached to an edit context.
        /// </summary>
        protected virtual void OnBeginEdit()
        {
        }

        /// <summary>
        /// Runs when the element leaves an edit context.
        /// </summary>
        protected virtual void OnEndEdit()
        {
        }

        /// <summary>
        /// Runs before a value is stored through Set.
        /// </summary>
        protected virtual void OnPropertyChanging(string propertyName)
        {
        }

        /// <summary>
        /// Runs after a value has been stored through Set.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
        }

        /// <summary>
        /// Runs each time the element is (re)attached under its parent.
        /// </summary>
        protected virtual void OnSetParent()
        {
        }

        /// <summary>
        /// Runs before the element moves away from its current parent.
        /// </summary>
        protected virtual void OnDetaching()
        {
        }

        /// <summary>
        /// Runs when the element has been removed from its collection; its parent is still set,
        /// so the element can tidy up what refers to it.
        /// </summary>
        protected virtual void OnRemoved()
        {
        }

        internal void NotifyRemoved()
        {
            OnRemoved();
        }

        private void SetParent(WorkflowElement newParent)
        {
            if (parent != null && !ReferenceEquals(parent, newParent))
            {
                OnDetaching();
            }

            parent = newParent;
            OnSetParent();
        }

        /// <summary>
        /// Called by a collection of this element before it takes the item.
        /// </summary>
        internal void RegisterWorkflowElement(WorkflowElement item, IWorkflowElementCollection collection, int index)
        {
            item.SetParent(this);
            if (item.context == null && context != null)
            {
                item.AttachContext(context);
            }
        }

        /// <summary>
        /// Places an element that stands in for one of this element's children (the clone an edit
        /// context edits, under the child's local id) under this element, so that it resolves what
        /// the child resolves through its parents.
        /// </summary>
        internal void RegisterWorkflowElement(WorkflowElement item, string localId)
        {
            item.SetParent(this);
        }

        /// <summary>
        /// Takes a stand-in placed by RegisterWorkflowElement back out from under this element.
        /// </summary>
        internal void UnregisterWorkflowElement(WorkflowElement item)
        {
            if (ReferenceEquals(item.parent, this))
            {
                item.SetParent(null);
            }
        }

        internal void FixUpParentChildRelationship()
        {
            foreach (string name in new List<string>(propertyBag.PropertyGetters))
            {
                FixUpParentChildRelationship(name);
            }
        }

        /// <summary>
        /// Points the child element, or the loaded items of the collection, held under the name
        /// back at this element, down the whole tree.
        /// </summary>
        internal void FixUpParentChildRelationship(string qualifiedName)
        {
            object value = propertyBag.Get(qualifiedName);

            WorkflowElement element = value as WorkflowElement;
            if (element != null)
            {
                element.SetParent(this);
                element.FixUpParentChildRelationship();
                return;
            }

            IWorkflowElementCollection collection = value as IWorkflowElementCollection;
            if (collection != null)
            {
                collection.SetOwner(this);
                if (collection.IsLoaded)
                {
                    foreach (WorkflowElement item in collection)
                    {
                        item.SetParent(this);
                        item.FixUpParentChildRelationship();
                    }
                }
            }
        }

        /// <summary>
        /// Direct children: element values and the items of collection values. Unloaded
        /// collections are loaded only when asked.
        /// </summary>
        internal IEnumerable<WorkflowElement> EnumerateChildWorkflowElements(bool load)
        {
            foreach (string name in new List<string>(propertyBag.PropertyGetters))
            {
                object value = propertyBag.Get(name);

                WorkflowElement element = value as WorkflowElement;
                if (element != null)
                {
                    yield return element;
                    continue;
                }

                IWorkflowElementCollection collection = value as IWorkflowElementCollection;
                if (collection != null && (load || collection.IsLoaded))
                {
                    foreach (WorkflowElement item in collection)
                    {
                        yield return item;
                    }
                }
            }
        }

        #endregion
    }
}
