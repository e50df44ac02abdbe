/*
 * Gives host lifecycle events named methods, each passing a fixed message through the inherited
 * level-gated WorkflowEngineTrace helpers. Lifecycle messages go out at Information and the
 * database failure at Error, so the trace source's level decides which appear.
 */
namespace SelleZo.Sequence.Diagnostics
{
    using System;

    public sealed class WorkflowEngineHostTrace : WorkflowEngineTrace
    {
        internal WorkflowEngineHostTrace(string traceSourceName)
            : base(traceSourceName)
        {
        }

        internal void HostUnloaded()
        {
            TraceInformationEvent("Host unloaded.");
        }

        internal void WorkflowRuntimeEnvironmentCreated(string environmentName)
        {
            TraceInformationEvent("Workflow runtime environment '{0}' for the current domain created.", environmentName);
        }

        internal void WorkflowRuntimeEnvironmentShuttedDown(string environmentName)
        {
            TraceInformationEvent("Workflow runtime environment '{0}' shutted down.", environmentName);
        }

        /// <summary>
        /// Unlike its neighbours, this writes through DiagnosticUtility.Host rather than this
        /// instance, so that object's source and level decide whether it appears.
        /// </summary>
        internal void WorkflowRuntimeEnvironmentIsShuttingDown(string environmentName)
        {
            DiagnosticUtility.Host.TraceInformationEvent("Workflow runtime environment '{0}' is shutting down.", environmentName);
        }

        internal void WorkflowEngineStarting()
        {
            TraceInformationEvent("Starting workflow engine.");
        }

        internal void WorkflowEngineStarted()
        {
            TraceInformationEvent("Workflow engine is up and running.");
        }

        internal void WorkflowEngineStopping()
        {
            TraceInformationEvent("Stopping workflow engine.");
        }

        internal void WorkflowEngineStopped()
        {
            TraceInformationEvent("Workflow engine stopped.");
        }

        internal void WorkflowEngineAborting()
        {
            TraceInformationEvent("Aborting workflow engine.");
        }

        internal void WorkflowEngineAborted()
        {
            TraceInformationEvent("Workflow engine aborted.");
        }

        /// <summary>
        /// Two arguments bind to the params overload, so text and exception travel as data;
        /// SvcFormatWorkflowRuntimeTraceListener writes the text as Data and the exception in its
        /// Exception block.
        /// </summary>
        internal void DatabaseConnectionFailed(Exception ex)
        {
            TraceErrorData("Failed to connect to the database.", ex);
        }
    }
}
