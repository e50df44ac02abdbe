/*
 * Temporarily installs a WorkflowEngineContext as the current one and restores the previous
 * context and scope on Dispose. Scopes nest like a stack on one thread: each records its
 * predecessor, and disposing checks the thread, the nesting order and that the context was not
 * replaced meanwhile.
 */
namespace SelleZo.Sequence.Runtime
{
    using System;
    using System.Threading;

	using SelleZo.Sequence.Utility;

	public sealed class WorkflowEngineScope : IDisposable
	{
		[ThreadStatic]
        static WorkflowEngineScope currentScope;

		public WorkflowEngineScope(WorkflowEngineContext context)
		{
			savedContext = WorkflowEngineContext.InternalContext;
			savedScope = WorkflowEngineScope.currentScope;
            thread = Thread.CurrentThread;
			PushContext(context);
		}
        
        public void Dispose()
		{
			// Repeated Dispose calls restore the context only once.
			if (!disposed)
			{
				disposed = true;

				PopContext();
			}
		}
        
		void PushContext(WorkflowEngineContext context)
		{
            this.currentContext = context;
			WorkflowEngineScope.currentScope = this;
            WorkflowEngineContext.InternalContext = this.currentContext;
		}

		void PopContext()
		{
			if (!object.ReferenceEquals(this.thread, Thread.CurrentThread))
			{
				throw ThrowUtil.InvalidWorkflowEngineContextScopeThread();
			}

			// E.g. scope A opens B; disposing A before B throws, since B is still the innermost
			// scope.
			if (!object.ReferenceEquals(WorkflowEngineScope.currentScope, this))
			{
				throw ThrowUtil.InterleavedWorkflowEngineContextScopes();
			}

			if (!object.ReferenceEquals(WorkflowEngineContext.InternalContext, this.currentContext))
				throw ThrowUtil.WorkflowEngineContextModifiedInsideScope();

			WorkflowEngineScope.currentScope = this.savedScope;
            WorkflowEngineContext.InternalContext = this.savedContext;
		}

		readonly WorkflowEngineContext savedContext;
		readonly WorkflowEngineScope savedScope;
        readonly Thread thread;
		WorkflowEngineContext currentContext;
		bool disposed;
    }
}
