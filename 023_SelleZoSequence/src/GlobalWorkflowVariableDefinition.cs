using System;
using System.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The global workflow variables: the one global definition the factory can build.
    /// </summary>
    [Serializable]
    public sealed class GlobalWorkflowVariableDefinition : GlobalWorkflowDefinition
    {
        [Browsable(false)]
        public WorkflowVariableCollection Items
        {
            get { return GetOrCreate<WorkflowVariableCollection>("Items"); }
        }
    }
}
