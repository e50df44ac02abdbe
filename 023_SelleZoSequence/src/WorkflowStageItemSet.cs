using System;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence
{
    /// <summary>
    /// A named, ordered set of stages, stored in a system table. A workflow names the set its
    /// instances move through (Workflow.Stages.StageSetName).
    /// </summary>
    [Serializable]
    public sealed class WorkflowStageItemSet
    {
        public WorkflowStageItemSet()
            : this(Guid.NewGuid())
        {
        }

        internal WorkflowStageItemSet(Guid id)
        {
            Id = id;
            Items = new WorkflowStageItemCollection();
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public WorkflowStageItemCollection Items { get; private set; }

        /// <summary>
        /// The stored set with the name (ignoring case); null when there is none.
        /// </summary>
        public static WorkflowStageItemSet GetStageItemSet(string name, IWorkflowEngine engine)
        {
            return new WorkflowStageItemSetManager(engine).GetStageItemSets()
                .FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }
    }
}
