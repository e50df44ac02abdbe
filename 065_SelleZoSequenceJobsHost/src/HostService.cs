/*
 * Hosts a workflow engine inside a Windows service: on start it sets the thread's principal to the
 * process's Windows identity, creates a WorkflowRuntime and runs it with the WorkflowEngine type,
 * and on stop it shuts that runtime down. The runtime is kept in a static field, so OnStop relies
 * on OnStart having assigned it. Start failures are traced and rethrown so the start fails with
 * the service host.
 */
using System;
using System.Security.Principal;
using System.Threading;
using System.ServiceProcess;

using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;
using System.ComponentModel;

namespace SelleZo.Sequence.Jobs.Host
{
    public class HostService : ServiceBase
    {
        private static WorkflowRuntime runtime;

        private IWorkflowEngine engine
        {
            get
            {
                // Reads the static Engine from the WorkflowRuntime class, not from the runtime
                // field.
                return WorkflowRuntime.Engine;
            }
        }

        private IContainer components;

        public HostService()
        {
            InitializeComponent();
        }

        // Handles start event
        protected override void OnStart(string[] args)
        {
            DiagnosticUtility.Runtime.TraceInformation("Jobs Execution Service is starting.");
            // Set before the runtime starts, so checks made through Thread.CurrentPrincipal on
            // this thread see the service account's Windows identity.
            Thread.CurrentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            DiagnosticUtility.Runtime.TraceInformationData(WindowsIdentity.GetCurrent().Name);

            DiagnosticUtility.Runtime.TraceInformation("Jobs Execution Service is starting the engine.");
            try
            {
                runtime = new WorkflowRuntime();
                runtime.Run(typeof(WorkflowEngine));
            }
            catch (Exception exception)
            {
                DiagnosticUtility.Runtime.TraceException(exception.Message, exception);

                // This will be handled by Windows Service.
                throw exception;
            }
            DiagnosticUtility.Runtime.TraceInformation("Jobs Execution Service started the engine.");
        }

        // Handles stop event
        protected override void OnStop()
        {
            DiagnosticUtility.Runtime.TraceInformation("Jobs Execution Service is stopping.");
            // Graceful engine shutdown.
            DiagnosticUtility.Runtime.TraceInformation("Jobs Execution Service shutting down the engine.");
            runtime.Shutdown();
            DiagnosticUtility.Runtime.TraceInformationData("Jobs Execution Service shut down the runtime.");
            DiagnosticUtility.Runtime.TraceInformation("Jobs Execution Service shut down the engine.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ServiceName set here is the name this service runs under when started.
        /// </summary>
        private void InitializeComponent()
        {
            this.ServiceName = "Jobs Host Service";
        }
    }
}
