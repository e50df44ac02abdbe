/*
 * Creates Oracle executors for data source definitions through one shared static instance. Unlike
 * the OLE DB factory, every definition, table or not, gets the same OracleDataSourceExecutor.
 */
namespace SelleZo.Sequence.Data.Oracle
{
    internal class OracleDataSourceExecutorFactory : DbDataSourceExecutorFactory
    {
        internal static DbDataSourceExecutorFactory Instance { get { return instance; } }
        private static readonly DbDataSourceExecutorFactory instance = new OracleDataSourceExecutorFactory();

        #region Methods

        protected override DbDataSourceExecutor Create(DbDataSourceDefinition definition)
        {
            return new OracleDataSourceExecutor(definition);
        }

        #endregion
    }
}
