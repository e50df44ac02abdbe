using System;

using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Represents the quick search definition of a workflow.
    /// </summary>
    [Serializable]
    [DeploymentActions(CanBeSelectedForImport = false)]
    [Obsolete("Quick Search feature will be removed in future versions, avoid using WorkflowQuickSearchDefinition class.")]
    public class WorkflowQuickSearchDefinition : WorkflowElement
    {
        /// <summary>
        /// Gets the collection of quick search fields.
        /// </summary>
        public WorkflowQuickSearchFieldCollection Fields
        {
            // Created on first access and stored under "Fields", so later calls return the same
            // collection.
            get { return this.GetOrCreate<WorkflowQuickSearchFieldCollection>("Fields"); }
        }
    }

}
