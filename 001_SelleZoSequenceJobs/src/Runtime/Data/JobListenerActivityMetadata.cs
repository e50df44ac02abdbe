using System;

namespace SelleZo.Sequence.Jobs.Runtime.Data
{
    /// <summary>
    /// Stores metadata representing a JobActivity cross-referenced with a JobListener
    /// </summary>
    internal class JobListenerActivityMetadata
    {
        /// <summary>
        /// Records which workflow activity listens for which job, scoped by workflow space and
        /// workflow.
        /// </summary>
        internal Guid WorkflowSpaceId { get; set;}
        internal Guid WorkflowId { get; set;}
        internal Guid ActivityId { get; set;}
        internal Guid JobId { get; set;}
        internal string ActivityName { get; set;}
    }
}
