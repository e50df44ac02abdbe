/*
 * Builds the OLE DB executor for a data source definition, choosing by definition type: table
 * definitions get a table executor and every other definition gets the general executor. One
 * shared static instance is exposed through Instance.
 */
namespace SelleZo.Sequence.Data.OleDb
{
    internal class OleDbDataSourceExecutorFactory : DbDataSourceExecutorFactory
    {
        internal static DbDataSourceExecutorFactory Instance { get { return instance; } }
        private static readonly DbDataSourceExecutorFactory instance = new OleDbDataSourceExecutorFactory();

        #region Methods

        protected override DbDataSourceExecutor Create(DbDataSourceDefinition definition)
        {
            // The as-cast yields null for a non-table definition, and also for a null definition,
            // so both go to the general executor.
            DbTableDataSourceDefinition tableDataSourceDefinition = definition as DbTableDataSourceDefinition;

            DbDataSourceExecutor executor = null;
            if (tableDataSourceDefinition == null)
            {
                executor = new OleDbDataSourceExecutor(definition);
            }
            else
            {
                executor = new OleDbTableDataSourceExecutor(tableDataSourceDefinition);
            }

            return executor;
        }

        #endregion
    }
}
