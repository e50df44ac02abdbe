using System.Diagnostics.CodeAnalysis;
using System;

namespace SelleZo.Sequence.Serialization
{
    /// <summary>
    /// Provides information about a <see cref="XmlWorkflowElementSerializer"/> error.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    public sealed class WorkflowElementSerializerErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowElementSerializerErrorEventArgs"/> class.
        /// </summary>
        internal WorkflowElementSerializerErrorEventArgs()
        { }

        /// <summary>
        /// Gets the id of the <see cref="WorkflowElement"/> that is being serialized.
        /// </summary>
        /// <value>The id of the <see cref="WorkflowElement"/> that is being serialized.</value>
        public Guid WorkflowElementId { get; internal set; }

        /// <summary>
        /// Gets the name of the <see cref="WorkflowElement"/> that is being serialized.
        /// </summary>
        /// <value>The name of the <see cref="WorkflowElement"/> that is being serialized.</value>
        public string WorkflowElementName { get; internal set; }

        /// <summary>
        /// Gets the <see cref="WorkflowElement"/> being serialized.
        /// </summary>
        /// <value>The <see cref="WorkflowElement"/> being serialized.</value>
        public WorkflowElement WorkflowElement { get; internal set; }

        /// <summary>
        /// Gets the error that has occurred.
        /// </summary>
        /// <value>The error that has occurred.</value>
        public Exception Error { get; internal set; }
    }
}
