using System.Diagnostics.CodeAnalysis;
using System;

namespace SelleZo.Sequence.Serialization
{
    /// <summary>
    /// Provides information about a <see cref="XmlWorkflowElementSerializer"/> event.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    public sealed class WorkflowElementSerializerEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowElementSerializerEventArgs"/> class.
        /// </summary>
        internal WorkflowElementSerializerEventArgs()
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
    }
}
