/*
 * A DataTable tied to one activity instance and one table data source. It fills itself by asking
 * the workflow instance's store for that source's executor and then passing itself and the filter
 * to that executor.
 */
using System.Data;
using System.Collections.Generic;

namespace SelleZo.Sequence.Data
{
    internal sealed class ActivityDataTable : DataTable
    {
        private readonly ActivityInstance activityInstance;
        private readonly DbTableDataSourceDefinition dataSource;

        internal ActivityDataTable(ActivityInstance activityInstance, DbTableDataSourceDefinition dataSource)
        {
            this.activityInstance = activityInstance;
            this.dataSource = dataSource;
        }

        internal void LoadDataTable(IDictionary<string, object> filter)
        {
            activityInstance.WorkflowInstance.Store.GetExecutor(dataSource).LoadDataTable(this, filter);
        }

    }
}
