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

        /// <summary>
        /// The expression the statistic is computed from (part 082's statistics provider sends it to the database).
        /// </summary>
        public string Expression
        {
            get { return Get<string>("Expression"); }
            set { Set("Expression", value); }
        }
    }
}
