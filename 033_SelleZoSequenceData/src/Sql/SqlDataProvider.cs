using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Xml;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data.Sql
{
	/// <summary>
	/// SQL Server provider that adds XML readers, Begin/End asynchronous execution and bulk copy on
	/// top of the generic DataProvider.
	/// </summary>
	public sealed class SqlDataProvider : DataProvider
	{
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        internal SqlDataProvider() : base("System.Data.SqlClient") { }

        /// <summary>
        /// Creates a new instance from a connection string.
        /// </summary>
        internal SqlDataProvider(string connectionString) : base("System.Data.SqlClient", connectionString) { }

        /// <summary>
        /// Gets a value indicating whether or not the current
        /// provider instance supports asynchronous operations.
        /// </summary>
        public override Boolean SupportsAsync { get { return true; } }

        /// <summary>
        /// Performs the same function as the ExecuteRaderAsync method,
        /// but returns the results as an System.Xml.XmlReader.
        /// </summary>
        public override XmlReader ExecuteXmlReader(System.Data.Common.DbCommand command)
        {
            var sqlCommand = CheckIfSqlCommand(command);

            // Opens a connection without transaction enlistment handling. The reader depends on
            // that connection staying open until the reader is consumed.
            var connection = this.GetOpenConnection(false);

            PrepareCommand(command, connection.Connection);

            return DoExecuteXmlReader(sqlCommand);
        }

        /// <summary>
        /// Performs the same function as the ExecuteRader with transaction
        /// method, but returns the results as an System.Xml.XmlReader.
        /// </summary>
        public override XmlReader ExecuteXmlReader(System.Data.Common.DbCommand command, System.Data.Common.DbTransaction transaction)
        {
            var sqlCommand = CheckIfSqlCommand(command);

            // Binds the command to the transaction's connection, so no separate connection is
            // opened.
            PrepareCommand(sqlCommand, transaction);

            return DoExecuteXmlReader(sqlCommand);
        }

        /// <summary>
        /// When overriden in a derived class, initiates the asynchronous
        /// execution of the command against a SQL database.
        ///</summary>
        protected override IAsyncResult BeginExecuteReaderCore(DbCommand command, CommandBehavior cmdBehavior, AsyncCallback callback, Object state)
        {
            var sqlCommand = CheckIfSqlCommand(command);

            // The Begin/End pairs must be called with the same SqlCommand instance, because the
            // async result belongs to that command.
            return sqlCommand.BeginExecuteReader(callback, state, cmdBehavior);
        }

        /// <summary>
        /// When overridden in a derived class, finishes the asynchronous execution
        /// of a SQL command returning the requested System.Data.IDataReader
        /// </summary>
        protected override IDataReader EndExecuteReaderCore(System.Data.Common.DbCommand command, IAsyncResult asyncResult)
        {
            var sqlCommand = CheckIfSqlCommand(command);

            return sqlCommand.EndExecuteReader(asyncResult);
        }

        /// <summary>
        /// When overriden in a derived class, initiates the asynchronous
        /// execution of the command against a SQL database.
        /// </summary>
        protected override IAsyncResult BeginExecuteNonQueryCore(DbCommand command, AsyncCallback callback, Object state)
        {
            var sqlCommand = CheckIfSqlCommand(command);

            return sqlCommand.BeginExecuteNonQuery(callback, state);
        }

        /// <summary>
        /// When overridden in a derived class, finishes the asynchronous execution
        /// of a SQL command, returning the number of rows affected by the command.
        /// </summary>
        protected override int EndExecuteNonQueryCore(DbCommand command, IAsyncResult asyncResult)
        {
            var sqlCommand = CheckIfSqlCommand(command);

            return sqlCommand.EndExecuteNonQuery(asyncResult);
        }

        #region Private methods

        private XmlReader DoExecuteXmlReader(SqlCommand sqlCommand)
        {
            return sqlCommand.ExecuteXmlReader();
        }

        /// <summary>
        /// Any command that is not a SqlCommand is rejected, including null, because the
        /// SQL-specific execution methods below need one.
        /// </summary>
        private static SqlCommand CheckIfSqlCommand(DbCommand command)
        {
            var sqlCommand = command as SqlCommand;
            if (!(command is SqlCommand))
                throw ThrowUtil.ArgumentNullException(Rs.ExCommandNotSqlCommand, "command");
            return sqlCommand;
        }

        #endregion

        /// <summary>
        /// Copies all rows in the table to a destination table.
        /// </summary>
        /// <param name="tableName">The name of the table to copy to.</param>
        /// <param name="table">The System.Data.DataTable to copy to the target. The target table
        /// must match the structure of the System.Data.DataTable.</param>
        /// <param name="mappings">The mappings of the table to copy to the destination table.</param>
        public void BulkCopyTable(String tableName, DataTable table, IEnumerable<SqlBulkCopyColumnMapping> mappings)
        {
            using (var connection = this.GetOpenConnection())
            {
                using (var copy = new SqlBulkCopy((SqlConnection)connection.Connection))
                {
                    copy.DestinationTableName = tableName;
                    // The bulk copy uses the global database command timeout, not any per-source
                    // timeout.
                    copy.BulkCopyTimeout = ConfigUtil.GetDatabase().CommandTimeout;

                    if (mappings != null)
                    {
                        foreach (var mapping in mappings)
                        {
                            copy.ColumnMappings.Add(mapping);
                        }
                    }

                    copy.WriteToServer(table);
                }
            }
        }

	}
}
