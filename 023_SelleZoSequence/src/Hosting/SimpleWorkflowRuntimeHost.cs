/*
 * Keeps the engine context in WorkflowEngineContext.SingletonContext: it is stored when the engine
 * starts and cleared when the start fails or the runtime detaches, while attaching does nothing.
 */
namespace SelleZo.Sequence.Hosting {
	using System;
	using SelleZo.Sequence.Runtime;

	sealed class SimpleWorkflowRuntimeHost : WorkflowRuntimeHost {
		internal SimpleWorkflowRuntimeHost() {

		}

		protected internal override void OnRuntimeAttached(WorkflowRuntime runtime) {
			// do nothing
		}

		protected internal override void OnRuntimeDetached(WorkflowRuntime runtime) {
			WorkflowEngineContext.SingletonContext = null;
		}

		internal override void OnEngineStarting(WorkflowEngineContext context) {
			WorkflowEngineContext.SingletonContext = context;
		}

		internal override void OnEngineStartFailed(Exception ex) {
			WorkflowEngineContext.SingletonContext = null;
		}
	}
}
