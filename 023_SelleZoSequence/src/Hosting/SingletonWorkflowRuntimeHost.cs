namespace SelleZo.Sequence.Hosting {
    using System;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Diagnostics;

    /// <summary>
    /// Represents an instance of Sequence Runtime hosted in a single AppDomain.
    /// </summary>
    public class SingletonWorkflowRuntimeHost : WorkflowRuntimeHost {

        private static SingletonWorkflowRuntimeHost host;
        private bool isShuttingDownStarting;
        private WorkflowRuntime runtime;

        /// <summary>
        /// Initializes a new instance of <see cref="SingletonWorkflowRuntimeHost"/> and attaches an instance
        /// of <see cref="WorkflowRuntime"/> to it.
        /// </summary>
        public SingletonWorkflowRuntimeHost() : base() {
            // One host per AppDomain: the static field is cleared only on a host-driven or
            // environment-driven detach.
            if (host != null) {
                throw ThrowUtil.OnlyOneSingletonWorkflowRuntimeHostCanBeCreated();
            }

            host = this;
            // The runtime is created before the field is assigned, so OnRuntimeAttached sees a
            // null runtime and lets this first attach through.
            this.runtime = new WorkflowRuntime(this);
        }

        /// <summary>
        /// Gets the <see cref="WorkflowRuntime"/> instance attached to this host.
        /// </summary>
        protected WorkflowRuntime Runtime {
            get { return this.runtime; }
        }

        /// <summary>
        /// Instructs this host to initiate shut down of Sequence Runtime and
        /// any other underlying resources, like AppDomain.
        /// </summary>
        /// <param name="immediate">
        /// Instructs Sequence Runtime to shutdown without waiting for existing Workflows to finish
        /// their execution.
        /// </param>
        public void ShutdownRuntime(bool immediate) {
            if (this.runtime != null) {
                try {
                    // The flag lets OnRuntimeDetaching accept the detach that runtime.Shutdown
                    // triggers; it is cleared in finally even if shutdown throws.
                    this.isShuttingDownStarting = true;
                    this.runtime.Shutdown(immediate);
                    DiagnosticUtility.Host.HostUnloaded();
                }
                finally {
                    this.isShuttingDownStarting = false;
                }
            }
        }

        /// <summary>
        /// This method is called when the <see cref="WorkflowRuntime"/> is associated with this host
        /// or when <see cref="WorkflowRuntime.AttachHost"/> is called.
        /// </summary>
        /// <param name="runtime">
        /// The <see cref="WorkflowRuntime"/> that is attaching to this host.
        /// </param>
        protected internal override void OnRuntimeAttached(WorkflowRuntime runtime) {
            // Any later runtime trying to attach after the first one is rejected.
            if (this.runtime != null) {
                throw ThrowUtil.OnlyOneWorkflowRuntimeCanBeCreated();
            }

            base.OnRuntimeAttached(runtime);
        }

        /// <summary>
        /// This method is called when the <see cref="WorkflowRuntime"/> is disassociating with this host.
        /// </summary>
        /// <param name="runtime">
        /// The <see cref="WorkflowRuntime"/> that is disassociating with this host.
        /// </param>
        protected internal override void OnRuntimeDetaching(WorkflowRuntime runtime) {
            // do not allow runtime shutdown, unless host wants it
            if (!isShuttingDownStarting && !WorkflowRuntimeEnvironment.ShutdownInitated) {
                throw ThrowUtil.SingletonWorkflowRuntimeCanNotBeShutDownDirectly();
            }

            base.OnRuntimeDetaching(runtime);
        }

        /// <summary>
        /// This method is called when the <see cref="WorkflowRuntime"/> is disassociated with this host.
        /// </summary>
        /// <param name="runtime">
        /// The <see cref="WorkflowRuntime"/> that is disassociated with this host.
        /// </param>
        protected internal override void OnRuntimeDetached(WorkflowRuntime runtime) {
            // unregister engine context
            WorkflowEngineContext.SingletonContext = null;
            base.OnRuntimeDetached(runtime);

            // The static host is released only on a sanctioned shutdown, which lets a new host be
            // created afterwards.
            this.runtime = null;
            if (this.isShuttingDownStarting || WorkflowRuntimeEnvironment.ShutdownInitated) {
                host = null;
            }
        }

        /// <summary>
        /// Engine is starting. The context should be stored, so it may be accessed through static <see cref="WorkflowRuntime.EngineContext"/> property.
        /// </summary>
        /// <param name="context">Engine context.</param>
        internal override void OnEngineStarting(WorkflowEngineContext context) {
            WorkflowEngineContext.SingletonContext = context;
        }

        /// <summary>
        /// Engine start has failed. The context should be discarded.
        /// </summary>
        /// <param name="ex"></param>
        internal override void OnEngineStartFailed(Exception ex) {
            // discard engine context
            WorkflowEngineContext.SingletonContext = null;
        }
    }
}
