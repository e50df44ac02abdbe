namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// This error result is shaped like a diagram element so it can be returned where an element is
    /// expected; its position and size stay 0 and its id null.
    /// </summary>
    public class RequestFailedWorkflowDiagramElementProxy : WorkflowDiagramElementProxy
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="RequestFailedWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public RequestFailedWorkflowDiagramElementProxy(string message)
            : this(message, 500, 0)
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="RequestFailedWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="statusCode">The status code.</param>
        /// <param name="subStatusCode">The sub status code.</param>
        public RequestFailedWorkflowDiagramElementProxy(string message, int statusCode, int subStatusCode)
        {
            // The one-argument overload passes status 500 and sub-status 0.
            this.Message = message;
            this.StatusCode = statusCode;
            this.SubStatusCode = subStatusCode;
        }

        /// <summary>
        /// Gets the type of the diagram element; <see cref="WorkflowDiagramElementType.Container"/>.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override WorkflowDiagramElementType Type
        {
            // It reports the Container type even though it is a failure result.
            get { return WorkflowDiagramElementType.Container; }
        }

        /// <summary>
        /// Gets or sets the type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public override string TypeId { get { return null; } set { } }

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
