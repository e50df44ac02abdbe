using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A statistic computed over the instances of a workflow.
    /// </summary>
    [Serializable]
    public sealed class WorkflowStatisticItem : WorkflowElement
    {
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set("Name", value); }
        }
    }
}
