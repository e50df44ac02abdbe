using System;

using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Web;

namespace SelleZo.Sequence.Hosting
{
    /// <summary>
    /// Provides access to worklow runtime environments. A workflow host is necessary in order to create workflow runtime objects.
    /// </summary>
    public abstract class WorkflowRuntimeHost : MarshalByRefObject
    {
        internal WorkflowRuntimeHost()
        {
        }

        /// <summary>
        /// Gets the ASP.NET Application associated with this instance.
        /// </summary>
        public virtual Object Application
        {
            // Base hosts are not ASP.NET hosts; derived hosts override these members.
            get { return null; }
        }

        /// <summary>
        /// Gets the name of the current FlowXpert system.
        /// </summary>
        public string ApplicationName
        {
            get { return WorkflowRuntimeEnvironment.EnvironmentName; }
        }

        /// <summary>
        /// Determines if this instance is being hosted on ASP.NET
        /// </summary>
        public virtual bool IsAspNetApplicationHost
        {
            get { return false; }
        }

        /// <summary>
        /// Returns an object that provides access to the workflow HTTP application hosted in this environment 
        /// </summary>
        public virtual IHttpApplication HttpApplication
        {
            get { return null; }
        }

        /// <summary>
        /// Creates a lifetime service object to control the object's lifetime policy.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // A null lease keeps a remoted host alive for as long as its domain lives.
            return null;
        }

        /// <summary>
        /// Called when a workflow runtime is attached to the workflow engine.
        /// </summary>
        /// <param name="runtime"></param>
        protected internal virtual void OnRuntimeAttached(Runtime.WorkflowRuntime runtime)
        {
            WorkflowRuntimeEnvironment.RegisterRuntime(runtime);
        }

        /// <summary>
        /// Called when a workflow runtime is about to be detached from the workflow engine.
        /// </summary>
        /// <param name="runtime"></param>
        protected internal virtual void OnRuntimeDetaching(Runtime.WorkflowRuntime runtime)
        {
        }

        /// <summary>
        /// Called when a workflow runtime is detached from the workflow engine.
        /// </summary>
        /// <param name="runtime"></param>
        protected internal virtual void OnRuntimeDetached(Runtime.WorkflowRuntime runtime)
        {
            WorkflowRuntimeEnvironment.UnregisterRuntime(runtime);
        }

        /// <summary>
        /// Called when the workflow engine is about to start.
        /// </summary>
        /// <param name="context"></param>
        internal virtual void OnEngineStarting(WorkflowEngineContext context)
        {
        }

        /// <summary>
        /// Called when the workflow engine has been started.
        /// </summary>
        /// <param name="context"></param>
        internal virtual void OnEngineStarted(WorkflowEngineContext context)
        {
        }

        /// <summary>
        /// Called when attempting to start the workflow engine fails.
        /// </summary>
        /// <param name="ex">The exception that raised the problem.</param>
        internal virtual void OnEngineStartFailed(Exception ex)
        {
        }

        /// <summary>
        /// Creates a WorkflowRuntimeHost instance based on a given type.
        /// </summary>
        /// <param name="hostType">The CLR type of the host.</param>
        /// <param name="hostArguments">Arguments to the constructor of the host, if any.</param>
        /// <returns></returns>
        public static WorkflowRuntimeHost CreateHost(Type hostType, params object[] hostArguments)
        {
            // The host type is instantiated inside the single shared in-process environment.
            return (WorkflowRuntimeHost)WorkflowRuntimeManager.GetRuntimeManager().CreateEnvironment().CreateInstanceInternal(hostType, hostArguments);
        }

        /// <summary>
        /// Creates a remote WorkflowRuntimeHost instance based on a given type.
        /// </summary>
        /// <param name="hostType">The CLR type of the host.</param>
        /// <param name="hostArguments">Arguments to the constructor of the host, if any.</param>
        /// <returns></returns>
        public static WorkflowRuntimeHost CreateRemoteHost(Type hostType, params object[] hostArguments)
        {
            // Each call creates a new application domain with its own environment.
            return (WorkflowRuntimeHost)WorkflowRuntimeManager.GetRuntimeManager().CreateRemoteEnvironment().CreateRemoteInstanceInternal(hostType, hostArguments);
        }
    }
}
