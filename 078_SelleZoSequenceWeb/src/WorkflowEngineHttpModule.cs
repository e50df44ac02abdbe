/*
 * Plugs the workflow engine into the ASP.NET pipeline. On first use, through either Init or the
 * static Engine property, it creates the single HttpWorkflowRuntimeHost and then starts its
 * engine, each step under a shared lock with a double-checked flag. After that, every request's
 * BeginRequest and EndRequest are forwarded to the host. All state is static, so every module
 * instance the application creates shares one host.
 */
using System;
using System.Threading;
using System.Web;

using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Hosting;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Web
{
    public class WorkflowEngineHttpModule : IHttpModule
    {
        private static HttpWorkflowRuntimeHost host;
        /// <summary>
        /// Set only once the engine has started, letting later calls skip both locked sections.
        /// </summary>
        private static bool isInitialized;
        private static bool isHostCreated;
        private static bool isStarted;
        private static readonly Object lockObject;

        static WorkflowEngineHttpModule()
        {
            lockObject = new Object();
        }

        public WorkflowEngineHttpModule()
        {
        }

        public static IWorkflowEngine Engine
        {
            get
            {
                EnsureWorkflowRuntimeEnvironment();

                // May return null if the runtime has since detached, because the host then clears
                // its engine.
                return host.Engine;
            }
        }

        public void Init(HttpApplication context)
        {
            EnsureWorkflowRuntimeEnvironment();
            context.BeginRequest += OnBeginRequest;
            context.EndRequest += OnEndRequest;
        }

        public void Dispose()
        {
        }

        private void OnBeginRequest(object sender, EventArgs e)
        {
            HttpApplication httpApplication = (HttpApplication)sender;
            host.OnBeginRequest(httpApplication);
        }

        private void OnEndRequest(object sender, EventArgs e)
        {
            HttpApplication httpApplication = (HttpApplication)sender;
            host.OnEndRequest(httpApplication);
        }

        private static void EnsureWorkflowRuntimeEnvironment()
        {
            if (!isInitialized)
            {
                if (!isHostCreated)
                {
                    lock (lockObject)
                    {
                        if (!isHostCreated)
                        {
                            HttpWorkflowRuntimeCallContext.Create();
                            host = (HttpWorkflowRuntimeHost)WorkflowRuntimeHost.CreateHost(typeof(HttpWorkflowRuntimeHost));
                            // The barrier keeps the host assignment visible before the flag, so a
                            // thread that sees isHostCreated true without taking the lock also
                            // sees the host.
                            Thread.MemoryBarrier();
                            isHostCreated = true;
                        }
                    }
                }

                if (!isStarted)
                {
                    lock (lockObject)
                    {
                        if (!isStarted)
                        {
                            // If StartEngine throws, isStarted stays false and the next call
                            // retries the start with the same host.
                            host.StartEngine();
                            Thread.MemoryBarrier();
                            isStarted = true;
                            isInitialized = true;
                        }
                    }
                }
            }
        }
    }
}
