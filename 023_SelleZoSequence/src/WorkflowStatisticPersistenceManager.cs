using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Where the statistics of a workflow's instances are stored: the statistics system table,
    /// one row per instance (fldIWfId).
    /// </summary>
    internal sealed class WorkflowStatisticPersistenceManager
    {
        private readonly Workflow workflow;

        internal WorkflowStatisticPersistenceManager(Workflow workflow)
        {
            Guard.ArgumentNotNull("workflow", workflow);
            this.workflow = workflow;
        }

        /// <summary>
        /// Needs the workflow attached to a context.
        /// </summary>
        internal DbTableDataSourceDefinition GetDataSourceDefinition()
        {
            return workflow.Context.SystemDataManager.GetDataSourceDefinition(DbSystemTableDataSourceDefinition.TableStatistics);
        }
    }
}
