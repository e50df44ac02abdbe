using System;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// This error result carries empty activity and link arrays and Guid.Empty, so a client reading
    /// the usual fields finds nothing to draw.
    /// </summary>
    public class RequestFailedMultipleWorkflowDiagramElementsProxy : MultipleWorkflowDiagramElementsProxy
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RequestFailedMultipleWorkflowDiagramElementsProxy" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RequestFailedMultipleWorkflowDiagramElementsProxy(string message)
            : this(message, 500, 0)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RequestFailedMultipleWorkflowDiagramElementsProxy" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="statusCode">The status code.</param>
        /// <param name="subStatusCode">The sub status code.</param>
        public RequestFailedMultipleWorkflowDiagramElementsProxy(string message, int statusCode, int subStatusCode)
            : base(new WorkflowDiagramElementProxy[] { }, new LinkWorkflowDiagramElementProxy[] { }, Guid.Empty)
        {
            // The one-argument overload supplies status 500 with sub-status 0.
            this.Message = message;
            this.StatusCode = statusCode;
            this.SubStatusCode = subStatusCode;
        }

        /// <summary>
        /// Gets the status code.
        /// </summary>
        /// <value>
        /// The status code.
        /// </value>
        public int StatusCode { get; private set; }

        /// <summary>
        /// Gets the sub status code.
        /// </summary>
        /// <value>
        /// The sub status code.
        /// </value>
        public int SubStatusCode { get; private set; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; private set; }
    }
}
