using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Linq;

namespace SelleZo.Sequence.HotOperations.Data
{
    /// <summary>
    /// Writes a solution's case and task rows through the solution's own entity data model (the
    /// Cases and Tasks queries of HotOperationSolutionDataModel), keyed by the entity properties.
    /// </summary>
    internal sealed class HotOperationEntityDataProvider
    {
        internal const string CasesQuery = "Cases";
        internal const string TasksQuery = "Tasks";

        private readonly HotOperationSolution solution;
        private readonly IServiceProvider provider;

        internal HotOperationEntityDataProvider(HotOperationSolution solution, IServiceProvider provider)
        {
            this.solution = solution;
            this.provider = provider;
        }

        /// <summary>
        /// Adds the case of a master workflow instance to the solution.
        /// </summary>
        internal void AddSolutionCase(long masterWorkflowInstanceId)
        {
            using (var ctx = this.CreateDataContext())
            {
                ctx.GetQuery(CasesQuery).Insert(new Dictionary<string, object>
                {
                    { "MasterWorkflowInstanceId", masterWorkflowInstanceId },
                    { "CreatedAt", DateTime.UtcNow },
                });
            }
        }

        /// <summary>
        /// Sets (or, with null, clears) the completion date of a task.
        /// </summary>
        internal void UpdateTaskCompletion(long activityInstanceId, DateTime? completionDate)
        {
            using (var ctx = this.CreateDataContext())
            {
                ctx.GetQuery(TasksQuery).Update(
                    new Dictionary<string, object> { { "ActivityInstanceId", activityInstanceId } },
                    new Dictionary<string, object> { { "CompletedAt", completionDate } });
            }
        }

        /// <summary>
        /// Gives each listed task the priority.
        /// </summary>
        internal void PrioritizeTasks(IEnumerable<long> taskIds, int priority)
        {
            using (var ctx = this.CreateDataContext())
            {
                IEntityQuery tasks = ctx.GetQuery(TasksQuery);
                foreach (long taskId in taskIds)
                {
                    tasks.Update(
                        new Dictionary<string, object> { { "ActivityInstanceId", taskId } },
                        new Dictionary<string, object> { { "Priority", priority } });
                }
            }
        }

        private DataContext CreateDataContext()
        {
            return DataContextManager.CreateDataContextManager(this.solution.DataModel, this.provider).GetDataContext();
        }
    }
}
