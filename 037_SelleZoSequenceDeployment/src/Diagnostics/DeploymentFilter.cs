using System.Diagnostics;
namespace SelleZo.Sequence.Deployment.Diagnostics
{
    /// <summary>
    /// Implementation of TraceFilter that will filter only traces that are sent during the deployment process.
    /// </summary>
    public sealed class DeploymentFilter : TraceFilter
    {
        /// <summary>
        /// Determines whether the trace should be produced.
        /// </summary>
        /// <param name="cache">THe trace event cache.</param>
        /// <param name="source">The name of the event source.</param>
        /// <param name="eventType">The type of event.</param>
        /// <param name="id">The ID of the event</param>
        /// <param name="formatOrMessage">The contents of the data parameter</param>
        /// <param name="args">The Args array or null</param>
        /// <param name="data1">The data value or null</param>
        /// <param name="data">The data array or null</param>
        /// <returns>
        /// true if the trace should be produced; otherwise, false.
        /// </returns>
        public override bool ShouldTrace(TraceEventCache cache, string source, TraceEventType eventType, 
            int id, string formatOrMessage, object[] args, object data1, object[] data)
        {
            // Every trace passes while DeploymentScope.DeploymentExecution is true, and none pass
            // otherwise; the event type, source and data are never looked at.
            return DeploymentScope.DeploymentExecution;
        }
    }
}
