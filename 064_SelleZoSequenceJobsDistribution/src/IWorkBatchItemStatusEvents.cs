using System;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Provides events for work item status.
    /// </summary>
    public interface IWorkBatchItemStatusEvents
    {
        /// <summary>
        /// Occurs when [item added].
        /// </summary>
        event Action<WorkBatchItem> ItemAdded;

        /// <summary>
        /// Occurs when [item finished].
        /// </summary>
        event Action<WorkBatchItem> ItemFinished;
    }
}
