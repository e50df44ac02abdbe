using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represent a context used for syncronization of resolved instances.
    /// </summary>
    internal sealed class WorkflowInstanceSynchronizationContext
    {
        /// <summary>
        /// The resolver is shared with the nearest enclosing non-suppressing context, so instances
        /// from one scope chain are always resolved through the same resolver.
        /// </summary>
        private WorkflowInstanceResolver resolver;
        /// <summary>
        /// Null only when the scope option is Suppress; every lookup then goes straight to the
        /// resolver and nothing is cached.
        /// </summary>
        private Dictionary<Int64, WorkflowInstance> resolvedWorkflowInstances;
        private WorkflowInstanceSynchronizationContext prevContext;
        private WorkflowInstanceSynchronizationScopeOption scopeOption;
        /// <summary>
        /// True only when this context created its own dictionary. A context that borrowed a
        /// parent's or the request's dictionary must not clear it on pop.
        /// </summary>
        private bool shouldClearResolvedWorkflowInstances;

        /// <summary>
        /// Thread-static, so each thread has its own stack of contexts linked through prevContext.
        /// </summary>
        [ThreadStatic]
        private static WorkflowInstanceSynchronizationContext currentContext;

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationContext class. Uses resources from the specified WorkflowEngine instance.
        /// </summary>
        /// <param name="engine">An instance of the WorkflowEngine class.</param>
        /// <param name="scopeOption">A value that specifies scope behavior of WorkflowInstanceSynchronization context.</param>
        internal WorkflowInstanceSynchronizationContext(IWorkflowEngine engine, WorkflowInstanceSynchronizationScopeOption scopeOption)
        {
            Guard.ArgumentNotNull("engine", engine);

            Initialize(engine, null, scopeOption);
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationContext class. Uses resources from the specified WorkflowInstanceResolver instance.
        /// </summary>
        /// <param name="resolver">An instance of the WorkflowInstanceResolver class.</param>
        /// <param name="scopeOption">A value that specifies scope behavior of WorkflowInstanceSynchronization context.</param>
        internal WorkflowInstanceSynchronizationContext(WorkflowInstanceResolver resolver, WorkflowInstanceSynchronizationScopeOption scopeOption)
        {
            Guard.ArgumentNotNull("resolver", resolver);

            Initialize(resolver.Engine, resolver, scopeOption);
        }

        private void Initialize(IWorkflowEngine engine, WorkflowInstanceResolver resolver, WorkflowInstanceSynchronizationScopeOption scopeOption)
        {
            this.scopeOption = scopeOption;

            // Suppress leaves resolvedWorkflowInstances null, which disables caching for this
            // context while still giving it a resolver.
            if (this.scopeOption != WorkflowInstanceSynchronizationScopeOption.Suppress)
            {
                // RequiresNew always starts an empty cache that is private to this context and
                // cleared when it is popped.
                if (this.scopeOption == WorkflowInstanceSynchronizationScopeOption.RequiresNew)
                {
                    this.resolvedWorkflowInstances = new Dictionary<long, WorkflowInstance>();
                    this.shouldClearResolvedWorkflowInstances = true;
                }
                else
                {
                    // Required walks outward past Suppress contexts and joins the first one that
                    // caches, sharing both its dictionary and its resolver.
                    WorkflowInstanceSynchronizationContext context = currentContext;
                    while (context != null)
                    {
                        if (context.scopeOption != WorkflowInstanceSynchronizationScopeOption.Suppress)
                        {
                            this.resolvedWorkflowInstances = context.resolvedWorkflowInstances;
                            this.resolver = context.resolver;
                            break;
                        }

                        context = context.prevContext;
                    }

                    // The per-request cache is consulted only when no enclosing scope caches. Only
                    // the dictionary is borrowed, so this context keeps its own resolver.
                    if (this.resolvedWorkflowInstances == null && ConfigUtil.GetWorkflowExecution().InstanceSyncMode == WorkflowInstanceSynchronizationMode.PerRequest)
                    {
                        context = GetSynchronizationContextFromRequest(engine);
                        if (context != null)
                        {
                            this.resolvedWorkflowInstances = context.resolvedWorkflowInstances;
                        }
                    }

                    // Nothing to join was found, so this context owns a new cache. It counts as
                    // RequiresNew for clearing purposes.
                    if (this.resolvedWorkflowInstances == null)
                    {
                        this.resolvedWorkflowInstances = new Dictionary<long, WorkflowInstance>();
                        this.shouldClearResolvedWorkflowInstances = true;
                    }
                }
            }

            // An explicitly passed resolver is used only when none was inherited from an enclosing
            // context.
            if (this.resolver == null)
            {
                this.resolver = resolver ?? new WorkflowInstanceResolver(engine);
            }
        }

        internal static WorkflowInstanceSynchronizationContext Current
        {
            get { return currentContext; }
        }

        /// <summary>
        /// The context must be pushed and popped in strict LIFO order on the same thread; the scope
        /// class enforces this.
        /// </summary>
        internal static void PushContext(WorkflowInstanceSynchronizationContext context)
        {
            context.prevContext = currentContext;
            currentContext = context;
        }

        /// <summary>
        /// Assumes a context is current; calling this on an empty stack dereferences null.
        /// </summary>
        internal static void PopContext()
        {
            WorkflowInstanceSynchronizationContext syncContext = currentContext;

            // Shared caches are left intact so the outer scope or request keeps its entries after
            // the inner one ends.
            if (syncContext.shouldClearResolvedWorkflowInstances)
            {
                syncContext.resolvedWorkflowInstances.Clear();
            }

            currentContext = currentContext.prevContext;

            // Unlinks the popped context so it keeps no reference to the remaining stack.
            syncContext.prevContext = null;
        }

        /// <summary>
        /// Retrieves an instance of WorkflowInstance class. If exists within the current WorkflowInstanceSynchronizationContext returns that instance,
        /// otherwise it resolves the workflow instance and populates the cache of the current WorkflowInstanceSynchronizationContext.
        /// </summary>
        /// <param name="workflowInstanceId">The id of the workflow instance.</param>
        /// <param name="engine">An instance of the WorkflowEngine class.</param>
        internal static WorkflowInstance GetWorkflowInstance(Int64 workflowInstanceId, IWorkflowEngine engine)
        {
            WorkflowInstanceSynchronizationContext context = GetSynchronizationContext(engine);
            if (context != null)
            {
                return context.GetWorkflowInstance(workflowInstanceId);
            }
            else
            {
                // With caching disabled or no context available, every call reads the instance
                // again.
                return new WorkflowInstanceResolver(engine).ResolveInternal(workflowInstanceId);
            }
        }

        /// <summary>
        /// Retrieves an instance of WorkflowInstance class from the resource cache of the current WorkflowInstanceSynchronizationContext.
        /// Return value is null if the resource cache of the current WorkflowInstanceSynchronizationContext does not contain the resource.
        /// </summary>
        /// <param name="workflowInstanceId">The id of the workflow instance.</param>
        /// <param name="engine">An instance of the WorkflowEngine class.</param>
        internal static WorkflowInstance GetResolvedWorkflowInstance(Int64 workflowInstanceId, IWorkflowEngine engine)
        {
            WorkflowInstanceSynchronizationContext context = GetSynchronizationContext(engine);
            if (context != null)
            {
                return context.GetResolvedWorkflowInstance(workflowInstanceId);
            }

            // A lookup that finds no cached entry never triggers a load.
            return null;
        }

        /// <summary>
        /// Retrieves an instance of WorkflowInstance class. If exists within the current WorkflowInstanceSynchronizationContext returns that instance,
        /// otherwise it resolves the workflow instance and populates the cache of the current WorkflowInstanceSynchronizationContext.
        /// </summary>
        /// <param name="workflowInstanceMetadata">The metadata instance containing information about the related workflow instance.</param>
        /// <param name="engine">An instance of the WorkflowEngine class.</param>
        internal static WorkflowInstance GetWorkflowInstance(WorkflowInstanceMetadata workflowInstanceMetadata, IWorkflowEngine engine)
        {
            WorkflowInstance workflowInstance = null;

            WorkflowInstanceSynchronizationContext context = GetSynchronizationContext(engine);
            if (context != null)
            {
                workflowInstance = context.GetWorkflowInstance(workflowInstanceMetadata);
            }

            // Also reached when the current context suppresses caching, since the private lookup
            // returns null then.
            if (workflowInstance == null)
            {
                workflowInstance = WorkflowInstance.OpenDirect(workflowInstanceMetadata, engine);
            }

            return workflowInstance;
        }

        /// <summary>
        /// Add an instance of WorkflowInstance class to the current WorkflowInstanceSynchronizationContext.
        /// </summary>
        /// <param name="workflowInstance">The workflow instance to be added.</param>
        /// <param name="engine">An instance of the WorkflowEngine class.</param>
        internal static void AddWorkflowInstance(WorkflowInstance workflowInstance, IWorkflowEngine engine)
        {
            WorkflowInstanceSynchronizationContext context = GetSynchronizationContext(engine);
            if (context != null)
            {
                context.AddWorkflowInstance(workflowInstance);
            }
        }

        /// <summary>
        /// On a miss the resolved result is stored even if null, so a repeated lookup of a missing
        /// id returns the cached null without resolving again.
        /// </summary>
        private WorkflowInstance GetWorkflowInstance(Int64 workflowInstanceId)
        {
            WorkflowInstance workflowInstance;

            if (this.resolvedWorkflowInstances != null)
            {
                if (!this.resolvedWorkflowInstances.TryGetValue(workflowInstanceId, out workflowInstance))
                {
                    workflowInstance = this.resolver.ResolveInternal(workflowInstanceId);
                    this.resolvedWorkflowInstances.Add(workflowInstanceId, workflowInstance);
                }
            }
            else
            {
                workflowInstance = this.resolver.ResolveInternal(workflowInstanceId);
            }

            return workflowInstance;
        }

        private WorkflowInstance GetResolvedWorkflowInstance(Int64 workflowInstanceId)
        {
            WorkflowInstance workflowInstance = null;

            if (this.resolvedWorkflowInstances != null)
            {
                this.resolvedWorkflowInstances.TryGetValue(workflowInstanceId, out workflowInstance);
            }

            return workflowInstance;
        }

        private WorkflowInstance GetWorkflowInstance(WorkflowInstanceMetadata workflowInstanceMetadata)
        {
            WorkflowInstance workflowInstance = null;

            // With a null cache this returns null, and the static caller then opens the instance
            // directly.
            if (this.resolvedWorkflowInstances != null && !this.resolvedWorkflowInstances.TryGetValue(workflowInstanceMetadata.Id, out workflowInstance))
            {
                workflowInstance = this.resolver.ResolveInternal(workflowInstanceMetadata);
                this.resolvedWorkflowInstances.Add(workflowInstanceMetadata.Id, workflowInstance);
            }

            return workflowInstance;
        }

        private void AddWorkflowInstance(WorkflowInstance workflowInstance)
        {
            if (this.resolvedWorkflowInstances != null)
            {
                // Indexer assignment replaces an existing entry with the same id instead of
                // throwing.
                this.resolvedWorkflowInstances[workflowInstance.Id] = workflowInstance;
            }
        }

        /// <summary>
        /// A thread's own scope wins over the per-request cache. Disabled mode ignores even an
        /// active scope.
        /// </summary>
        private static WorkflowInstanceSynchronizationContext GetSynchronizationContext(IWorkflowEngine engine)
        {
            WorkflowInstanceSynchronizationMode instanceSyncMode = ConfigUtil.GetWorkflowExecution().InstanceSyncMode;
            if (instanceSyncMode != WorkflowInstanceSynchronizationMode.Disabled)
            {
                WorkflowInstanceSynchronizationContext context = WorkflowInstanceSynchronizationContext.Current;
                if (context == null && instanceSyncMode == WorkflowInstanceSynchronizationMode.PerRequest)
                {
                    context = GetSynchronizationContextFromRequest(engine);
                }

                return context;
            }

            return null;
        }

        /// <summary>
        /// Each HTTP request keeps one RequiresNew context per engine in the request Items, so all
        /// work for the same engine in that request shares one cache. This context is never pushed,
        /// and its cache is never cleared here; it lives as long as the request items.
        /// </summary>
        private static WorkflowInstanceSynchronizationContext GetSynchronizationContextFromRequest(IWorkflowEngine engine)
        {
            WorkflowEngineContext artifact = WorkflowEngineContext.Current;
            if (artifact != null)
            {
                IHttpContext httpContext = artifact.RuntimeContext.HttpContext;
                if (httpContext != null)
                {
                    IDictionary<IWorkflowEngine, WorkflowInstanceSynchronizationContext> engines = httpContext.Items[typeof(WorkflowInstanceSynchronizationContext)] as IDictionary<IWorkflowEngine, WorkflowInstanceSynchronizationContext>;
                    if (engines == null)
                    {
                        engines = new Dictionary<IWorkflowEngine, WorkflowInstanceSynchronizationContext>();
                        httpContext.Items[typeof(WorkflowInstanceSynchronizationContext)] = engines;
                    }

                    WorkflowInstanceSynchronizationContext context;
                    if (!engines.TryGetValue(engine, out context))
                    {
                        context = new WorkflowInstanceSynchronizationContext(engine, WorkflowInstanceSynchronizationScopeOption.RequiresNew);
                        engines[engine] = context;
                    }

                    return context;
                }
            }
            return null;
        }
    }
}
