namespace SelleZo.Sequence.Data.Oracle
{
    public class OracleDataSourceExecutor : DbDataSourceExecutor
    {
        #region Constructors

        /// <summary>
        /// Keeps the definition for later execution.
        /// </summary>
        internal OracleDataSourceExecutor(DbDataSourceDefinition dbDataSourceDefinition)
        {
            this.dbDataSourceDefinition = dbDataSourceDefinition;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Runs with a new, empty execution context each call.
        /// </summary>
        public override object Execute()
        {
            return Execute(new DataSourceExecutionContext());
        }

        #endregion
    }
}
