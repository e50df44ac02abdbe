using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The statistics defined on a workflow (Workflow.Statistics); each item's parent's parent is
    /// the workflow, which the background runtime service's statistics provider reads (part 082).
    /// </summary>
    [Serializable]
    public sealed class WorkflowStatistics : WorkflowElement
    {
        public WorkflowStatisticItemCollection StatisticItems
        {
            get { return GetOrCreate<WorkflowStatisticItemCollection>("StatisticItems"); }
        }

        /// <summary>How often the statistics' history is taken (the designer's history interval).</summary>
        public byte HistoryInterval
        {
            get { return Get<byte>("HistoryInterval"); }
            set { Set("HistoryInterval", value); }
        }
    }

    /// <summary>
    /// The statistic items of a workflow's statistics.
    /// </summary>
    [Serializable]
    public sealed class WorkflowStatisticItemCollection : WorkflowElementCollection<WorkflowStatisticItem>
    {
        public WorkflowStatisticItemCollection(string qualifiedName, WorkflowStatistics owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Needed so the collection can be deserialized.
        /// </summary>
        private WorkflowStatisticItemCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
