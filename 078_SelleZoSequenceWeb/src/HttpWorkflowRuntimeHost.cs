/*
 * Hosts the workflow runtime inside an ASP.NET application. Construction registers the host with
 * the hosting environment, so on shutdown Stop shuts down all runtimes and unregisters the host.
 * StartEngine runs the runtime and keeps the engine. OnBeginRequest and OnEndRequest then set and
 * clear the per-request WorkflowEngineContext, doing nothing until an engine exists.
 */
using System.Web.Hosting;
using System.Web;

using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Hosting;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Web
{
    internal sealed class HttpWorkflowRuntimeHost : SingletonWorkflowRuntimeHost, IRegisteredObject
    {
        /// <summary>
        /// Null until StartEngine runs, and null again after the runtime detaches.
        /// </summary>
        private IWorkflowEngine engine;

        public HttpWorkflowRuntimeHost()
        {
            HostingEnvironment.RegisterObject(this);
        }

        public override object Application
        {
            get
            {
                if (HttpContext.Current != null)
                {
                    return HttpContext.Current.ApplicationInstance;
                }
                return null;
            }
        }

        public override bool IsAspNetApplicationHost
        {
            get { return true; }
        }

        public override IHttpApplication HttpApplication
        {
            get
            {
                if (HttpContext.Current != null && HttpContext.Current.ApplicationInstance != null)
                {
                    // A new wrapper is created on every read, and null is returned outside a
                    // request.
                    return new HttpApplicationWrapper(HttpContext.Current.ApplicationInstance);
                }
                return null;
            }
        }

        internal IWorkflowEngine Engine
        {
            get { return engine; }
        }

        protected internal override void OnRuntimeDetached(WorkflowRuntime runtime)
        {
            base.OnRuntimeDetached(runtime);

            // Clearing the engine makes the later begin and end request hooks do nothing.
            engine = null;
        }

        internal void StartEngine()
        {
            engine = Runtime.Run();
        }

        internal void OnBeginRequest(HttpApplication httpApplication)
        {
            if (engine != null)
            {
                WorkflowEngineContext.Current = Runtime.CreateContext(engine);
            }
        }

        internal void OnEndRequest(HttpApplication httpApplication)
        {
            if (engine != null)
            {
                WorkflowEngineContext.Current = null;
            }
        }

        void IRegisteredObject.Stop(bool immediate)
        {
            WorkflowRuntimeManager.GetRuntimeManager().ShutdownAll(immediate);

            HostingEnvironment.UnregisterObject(this);
        }
    }
}
