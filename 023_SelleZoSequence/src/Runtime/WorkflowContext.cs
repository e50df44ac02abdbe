using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Runtime
{
    /// <summary>
    /// The scope workflow elements live in: it hands them the engine's services, the system data
    /// manager and the extension manager, and keeps the owner elements attached to it, indexed
    /// by a key (by default their Id).
    /// </summary>
    public abstract class WorkflowContext : IDisposable
    {
        private readonly IServiceProviderEx provider;
        private readonly SystemDataManager systemDataManager;
        private readonly Func<WorkflowElement, object> key;
        private WorkflowExtensionManager extensionManager;
        private readonly Dictionary<object, WorkflowElement> elements = new Dictionary<object, WorkflowElement>();
        private bool disposed;

        protected WorkflowContext(IServiceProviderEx provider, SystemDataManager systemDataManager)
            : this(provider, systemDataManager, (Func<WorkflowElement, object>)null)
        {
        }

        protected WorkflowContext(IServiceProviderEx provider, SystemDataManager systemDataManager, Func<WorkflowElement, object> key)
        {
            this.provider = provider;
            this.systemDataManager = systemDataManager;
            this.key = key ?? DefaultKey;
        }

        protected WorkflowContext(IServiceProviderEx provider, SystemDataManager systemDataManager, WorkflowExtensionManager extensionManager)
            : this(provider, systemDataManager, (Func<WorkflowElement, object>)null)
        {
            this.extensionManager = extensionManager;
        }

        /// <summary>
        /// Raised once, when the context is disposed.
        /// </summary>
        public event EventHandler ContextDisposing;

        public IServiceProviderEx Provider
        {
            get { return provider; }
        }

        public SystemDataManager SystemDataManager
        {
            get { return systemDataManager; }
        }

        /// <summary>
        /// The one given to the constructor, else the definition service's.
        /// </summary>
        public WorkflowExtensionManager ExtensionManager
        {
            get
            {
                if (extensionManager == null && provider != null)
                {
                    IWorkflowDefinitionService service = provider.GetService<IWorkflowDefinitionService>();
                    if (service != null)
                    {
                        extensionManager = service.ExtensionManager;
                    }
                }
                return extensionManager;
            }
        }

        /// <summary>
        /// The owner elements attached to this context.
        /// </summary>
        public IEnumerable<WorkflowElement> WorkflowElements
        {
            get
            {
                lock (elements)
                {
                    return new List<WorkflowElement>(elements.Values);
                }
            }
        }

        /// <summary>
        /// The attached owner element with the key, or null.
        /// </summary>
        public WorkflowElement Search(object key)
        {
            WorkflowElement element;
            lock (elements)
            {
                elements.TryGetValue(key, out element);
            }
            return element;
        }

        /// <summary>
        /// The attached owner elements whose keys are among <paramref name="keys"/>.
        /// </summary>
        public IEnumerable<WorkflowElement> SearchAll<TKey>(IEnumerable<TKey> keys)
        {
            List<WorkflowElement> result = new List<WorkflowElement>();
            lock (elements)
            {
                foreach (TKey item in keys)
                {
                    WorkflowElement element;
                    if (elements.TryGetValue(item, out element))
                    {
                        result.Add(element);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Runs <paramref name="action"/> as one unit: no other thread attaches or detaches
        /// elements of this context meanwhile.
        /// </summary>
        public void Batch(Action action)
        {
            lock (elements)
            {
                action();
            }
        }

        internal void OnWorkflowElementAttached(WorkflowElement element)
        {
            lock (elements)
            {
                elements[key(element)] = element;
            }
        }

        internal void OnWorkflowElementDetached(WorkflowElement element)
        {
            lock (elements)
            {
                object elementKey = key(element);
                WorkflowElement attached;
                if (elements.TryGetValue(elementKey, out attached) && ReferenceEquals(attached, element))
                {
                    elements.Remove(elementKey);
                }
            }
        }

        private static object DefaultKey(WorkflowElement element)
        {
            return element.PropertyBag.ContainsGet("Id") ? element.PropertyBag.Get("Id") : element;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !disposed)
            {
                disposed = true;
                EventHandler handler = ContextDisposing;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }
    }
}
