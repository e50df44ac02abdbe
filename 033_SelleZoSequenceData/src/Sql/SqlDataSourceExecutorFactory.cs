/*
 * Chooses the SQL executor for a data source definition: a DbTableDataSourceDefinition gets
 * SqlTableDataSourceExecutor, and any other definition gets SqlDataSourceExecutor. One shared
 * instance is exposed through Instance, which hides the base class's Instance.
 */
namespace SelleZo.Sequence.Data.Sql
{
    internal class SqlDataSourceExecutorFactory:DbDataSourceExecutorFactory
	{
        private static readonly DbDataSourceExecutorFactory instance = new SqlDataSourceExecutorFactory();
        
        internal new static DbDataSourceExecutorFactory Instance { get { return instance; } }

        protected override DbDataSourceExecutor Create(DbDataSourceDefinition definition)
        {
            DbTableDataSourceDefinition tableDefinition = definition as DbTableDataSourceDefinition;

            if (tableDefinition != null)
            {
                return new SqlTableDataSourceExecutor(tableDefinition);
            }
            else
            {
                return new SqlDataSourceExecutor(definition);
            }
        }
    }
 
}
