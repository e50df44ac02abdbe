using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A statistic computed over the instances of a workflow.
    /// </summary>
    [Serializable]
    public sealed class WorkflowStatisticItem : WorkflowElement
    {
        public WorkflowStatisticItem()
        {
            // Each new item gets a fresh Id (as recipients do); a stored item's Id is loaded over it.
            Set("Id", Guid.NewGuid());
        }

        public Guid Id
        {
            get { return Get<Guid>("Id"); }
        }

        public string Description
        {
            get { return Get<string>("Description"); }
            set { Set("Description", value); }
        }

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
