using System;
using System.Diagnostics;
using System.Text;

namespace SelleZo.Sequence.Deployment.Diagnostics
{
    /// <summary>
    /// TraceSource that is used during the deployment process.
    /// </summary>
    public sealed class DeploymentTraceSource : TraceSource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentTraceSource"/> class.
        /// </summary>
        /// <param name="name">The name of trace source.</param>
        public DeploymentTraceSource(string name)
            : base(name)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentTraceSource"/> class.
        /// </summary>
        /// <param name="name">The name of trace source.</param>
        /// <param name="defaultLevel">The default level of trace source.</param>
        public DeploymentTraceSource(string name, SourceLevels defaultLevel)
            : base(name, defaultLevel)
        {
        }

        /// <summary>
        /// Traces the exception.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The exception.</param>
        public void TraceException(string message, Exception ex)
        {
            StringBuilder bulder = new StringBuilder();

            // The caller's message always comes first, even when ex is null.
            bulder.AppendFormat("{0}\n", message);

            // This walks the InnerException chain from the outermost exception inward, writing one
            // message and stack trace per level. With a null ex, only the message is traced.
            while (ex != null)
            {
                bulder.AppendFormat("{0}\nStack Trace: {1}\n", ex.Message, ex.StackTrace);
                ex = ex.InnerException;
            }

            // Exceptions are always traced as Error with event id 0.
            TraceEvent(TraceEventType.Error, 0, bulder.ToString());
        }

        /// <summary>
        /// Traces the warning.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="ex">The exception.</param>
        public void TraceWarning(string message, Exception ex)
        {
            StringBuilder bulder = new StringBuilder();

            bulder.AppendFormat("{0}\n", message);
            // Warnings list only the messages along the inner chain, without stack traces, so they
            // stay shorter than TraceException output.
            while (ex != null)
            {
                bulder.AppendFormat("{0}\n", ex.Message);
                ex = ex.InnerException;
            }

            TraceEvent(TraceEventType.Warning, 0, bulder.ToString());
        }
    }
}
