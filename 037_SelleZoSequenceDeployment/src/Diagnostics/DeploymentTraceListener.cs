using System.Diagnostics;

namespace SelleZo.Sequence.Deployment.Diagnostics
{
    /// <summary>
    /// TraceListener that is used during the deployment process.
    /// </summary>
    public class DeploymentTraceListener : XmlWriterTraceListener
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentTraceListener"/> class.
        /// </summary>
        public DeploymentTraceListener()
            : base(new DeploymentTextWriter(), string.Empty)
        {
        }
    }
}
