using System;
using System.Threading;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents a scope of workflow instances caching.
    /// </summary>
    /// <remarks>
    /// Normally, WorkflowInstanceSynchronizationScope instance should be used when dealing with workflow instances.
    /// Instances of workflow instances will be cached during the lifetime of the WorkflowInstanceSynchronizationScope instance.
    /// This will prevent unnecessary access to the database, consequently increasing performance.
    /// </remarks>
    public sealed class WorkflowInstanceSynchronizationScope : IDisposable
    {
        /// <summary>
        /// Tracks the innermost scope on this thread so that Dispose can detect scopes disposed out
        /// of nesting order.
        /// </summary>
        [ThreadStatic]
        private static WorkflowInstanceSynchronizationScope currentScope;
        private readonly WorkflowInstanceSynchronizationContext currentContext;
        private readonly WorkflowInstanceSynchronizationContext savedContext;
        private readonly WorkflowInstanceSynchronizationScope savedScope;
        private readonly Thread thread;
        private bool disposed;

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationScope class. Uses resources from the default WorkflowEngine instance.
        /// </summary>
        public WorkflowInstanceSynchronizationScope()
            : this(WorkflowInstanceSynchronizationScopeOption.Required)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationScope class. Uses resources from the default WorkflowEngine instance.
        /// </summary>
        /// <param name="scopeOption">A value that specifies scope behavior of WorkflowInstanceSynchronization scope.</param>
        public WorkflowInstanceSynchronizationScope(WorkflowInstanceSynchronizationScopeOption scopeOption)
            : this(WorkflowRuntime.Engine, scopeOption)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationScope class. Uses resources from the specified WorkflowEngine instance.
        /// </summary>
        /// <param name="engine">An instance of the WorkflowEngine class.</param>
        public WorkflowInstanceSynchronizationScope(IWorkflowEngine engine)
            : this(engine, WorkflowInstanceSynchronizationScopeOption.Required)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationScope class. Uses resources from the specified WorkflowEngine instance.
        /// </summary>
        /// <param name="engine">An instance of the WorkflowEngine class.</param>
        /// <param name="scopeOption">A value that specifies scope behavior of WorkflowInstanceSynchronization scope.</param>
        public WorkflowInstanceSynchronizationScope(IWorkflowEngine engine, WorkflowInstanceSynchronizationScopeOption scopeOption)
        {
            Guard.ArgumentNotNull("engine", engine);

            // The saved context and scope are captured before the push; Dispose restores the scope
            // and pops exactly the context pushed here.
            this.savedContext = WorkflowInstanceSynchronizationContext.Current;
            this.savedScope = currentScope;
            // Remembered so Dispose can reject disposal from a different thread, because both the
            // scope and context stacks are thread-static.
            this.thread = Thread.CurrentThread;
            this.currentContext = new WorkflowInstanceSynchronizationContext(engine, scopeOption);
            WorkflowInstanceSynchronizationContext.PushContext(this.currentContext);
            currentScope = this;
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationScope class. Uses resources from the specified WorkflowInstanceResolver instance.
        /// </summary>
        /// <param name="resolver">An instance of the WorkflowInstanceResolver class.</param>
        public WorkflowInstanceSynchronizationScope(WorkflowInstanceResolver resolver)
            : this(resolver, WorkflowInstanceSynchronizationScopeOption.Required)
        {
        }

        /// <summary>
        /// Initializes a new instance of the WorkflowInstanceSynchronizationScope class. Uses resources from the specified WorkflowInstanceResolver instance.
        /// </summary>
        /// <param name="resolver">An instance of the WorkflowInstanceResolver class.</param>
        /// <param name="scopeOption">A value that specifies scope behavior of WorkflowInstanceSynchronization scope.</param>
        public WorkflowInstanceSynchronizationScope(WorkflowInstanceResolver resolver, WorkflowInstanceSynchronizationScopeOption scopeOption)
        {
            Guard.ArgumentNotNull("resolver", resolver);

            this.savedContext = WorkflowInstanceSynchronizationContext.Current;
            this.savedScope = currentScope;
            this.thread = Thread.CurrentThread;
            this.currentContext = new WorkflowInstanceSynchronizationContext(resolver, scopeOption);
            WorkflowInstanceSynchronizationContext.PushContext(this.currentContext);
            currentScope = this;
        }

        /// <summary>
        /// Clears the cached instances of workflow instances.
        /// </summary>
        public void Dispose()
        {
            // The flag is set before validation, so a second Dispose after a throw does nothing
            // and the stacks stay as they were.
            if (!this.disposed)
            {
                this.disposed = true;

                // Checks are ordered thread, then nesting, then context. Any failure throws
                // without popping.
                if (this.thread != Thread.CurrentThread)
                {
                    throw ThrowUtil.InvalidWorkflowInstanceSynchronizationContextScopeThread();
                }
                else if (currentScope != this)
                {
                    throw ThrowUtil.InterleavedWorkflowInstanceSynchronizationContextScopes();
                }
                else if (WorkflowInstanceSynchronizationContext.Current != this.currentContext)
                {
                    throw ThrowUtil.WorkflowInstanceSynchronizationContextModifiedInsideScope();
                }

                // Restores the outer scope and pops this scope's context, which clears the cache
                // only if this scope created it.
                currentScope = this.savedScope;
                WorkflowInstanceSynchronizationContext.PopContext();
            }
        }
    }
}
