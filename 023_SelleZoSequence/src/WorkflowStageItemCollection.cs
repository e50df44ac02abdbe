using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The stages of a stage set, in order.
    /// </summary>
    [Serializable]
    public sealed class WorkflowStageItemCollection : Collection<WorkflowStageItem>
    {
        /// <summary>
        /// The stage with the name (ignoring case); null when there is none.
        /// </summary>
        public WorkflowStageItem this[string name]
        {
            get { return this.FirstOrDefault(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
