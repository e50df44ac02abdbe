/*
 * Turns a table-bound definition into generated SQL against its TableName. It covers SELECT and
 * COUNT with an equality filter, paging with a row count taken alongside, and INSERT, UPDATE,
 * DELETE and insert-or-update batches. Every method builds text with ? placeholders and a matching
 * array or list of OleDbParameter objects, typed and sized from TableSchema.Columns. The order in
 * which parameters are added must therefore match the order of the placeholders in the text.
 * Errors are logged and rethrown unless IgnoreDataSourceErrors is set, and the write methods raise
 * Inserted, Deleted or Updated only after a successful run.
 */
namespace SelleZo.Sequence.Data.OleDb
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Text;
    using System.Threading;

    using SelleZo.Sequence.Utility;
    using SelleZo.Sequence.Diagnostics;
    using System;

    public partial class OleDbTableDataSourceExecutor : OleDbDataSourceExecutor, IDbTableDataSourceExecutor
    {
        /// <summary>
        /// The definition is stored through the base constructor, which also creates the OleDb
        /// provider; every method here casts it back to DbTableDataSourceDefinition.
        /// </summary>
        internal OleDbTableDataSourceExecutor(DbTableDataSourceDefinition dbDataSourceDefinition)
            : base(dbDataSourceDefinition)
        {

        }

        #region IDbTableDataSourceExecutor

        #region Select operations
        public object Execute(IDictionary<string, object> filter)
        {
            // No ORDER BY is added, so the source decides the row order.
            return Execute(filter, null);
        }

        /// <summary>
        /// Builds SELECT * FROM the table with an optional WHERE of column = ? tests joined by AND.
        /// Example: filter {Id: 5, Name: "x"} first yields "[Id] = ? AND [Name] = ? AND ". Dropping
        /// the last five characters (" AND ") leaves "[Id] = ? AND [Name] = ?", bound to two
        /// parameters in the same key order. The table name goes in without brackets, and orderBy
        /// is appended as given after ORDER BY.
        /// </summary>
        public object Execute(IDictionary<string, object> filter, string orderBy)
        {
            StringBuilder commandTextBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSourceDef = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            // Starts as an empty array, so AddRange below needs no null check when there is no
            // filter.
            OleDbParameter[] parameterCollection = new OleDbParameter[0];
            int counter = 0;
            object returnObject = null;
            #region prepare SqlCommand

            // Preparing SQL Command.
            commandTextBuilder.AppendFormat("SELECT\t*\n" + "FROM\t{0}\n", dataSourceDef.TableName);
            if (filter != null && filter.Count > 0)
            {
                parameterCollection = new OleDbParameter[filter.Count];
                commandTextBuilder.Append("WHERE\t");
                foreach (var fi in filter.Keys)
                {
                    commandTextBuilder.AppendFormat("[{0}] = ? AND ", fi);

                    // Type and size come from the table schema, not from the filter value, so each
                    // filter key must name a column in TableSchema.Columns.
                    DbTableColumn tableColumn = dataSourceDef.TableSchema.Columns[fi];
                    parameterCollection[counter] = new OleDbParameter();
                    parameterCollection[counter].ParameterName = fi;
                    parameterCollection[counter].DbType = tableColumn.DbType;
                    parameterCollection[counter].Size = tableColumn.Size;
                    parameterCollection[counter].Value = filter[fi];

                    counter++;
                }

                commandTextBuilder.Remove(commandTextBuilder.Length - 5, 5);
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                commandTextBuilder.AppendFormat("\nORDER\tBY {0}", orderBy);
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, commandTextBuilder.ToString());
            command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
            command.Parameters.AddRange(parameterCollection);
            #endregion prepare SqlCommand

            try
            {
                // Only DataSet and DataReader are handled. Other return types throw inside the
                // try, so when errors are ignored they yield null after logging.
                switch (dataSourceDef.ReturnType)
                {
                    case DbReturnType.DataSet:
                        returnObject = dataProvider.ExecuteDataSet(command);
                        break;
                    case DbReturnType.DataReader:
                        // CloseConnection ties the connection to the reader, so the caller must
                        // close or dispose the returned reader to release it.
                        returnObject = dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                        break;
                    default:
                        throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for OleDbTableDataSourceExecutor.");
                }
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table {0}.", dataSourceDef.TableName), err);
                if (!dataSourceDef.IgnoreDataSourceErrors)
                {
                    throw err;
                }
            }

            return returnObject;
        }

        /// <summary>
        /// Passes a null orderBy to the paged overload.
        /// </summary>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber)
        {
            return Execute(filter, pageSize, pageNumber, null);
        }

        /// <summary>
        /// Runs the page query and the COUNT query as two delegates through RunOnTwoThreads. An out
        /// parameter cannot be used inside a lambda, so the count goes through the local rowNumber
        /// and is copied out after RunOnTwoThreads returns. The page query here carries no orderBy.
        /// </summary>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            int rowNumber = 0;
            object result = null;
            ThreadStart contentThreadStart = new ThreadStart(
                () =>
                {
                    result = this.Execute(filter, pageSize, pageNumber);
                }
            );
            ThreadStart countThreadStart = new ThreadStart(
                () =>
                {
                    rowNumber = this.GetNumberOfRows(filter);
                }
            );
            RunOnTwoThreads(contentThreadStart, countThreadStart);

            totalRowsNumber = rowNumber;
            return result;
        }

        /// <summary>
        /// Same pattern as the overload above, except that orderBy is forwarded to the page query;
        /// the count query ignores ordering.
        /// </summary>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            int rowNumber = 0;
            object result = null;
            ThreadStart contentThreadStart = new ThreadStart(
                () =>
                {
                    result = Execute(filter, pageSize, pageNumber, orderBy);
                }
            );
            ThreadStart countThreadStart = new ThreadStart(
                () =>
                {
                    rowNumber = GetNumberOfRows(filter);
                }
            );
            RunOnTwoThreads(contentThreadStart, countThreadStart);

            totalRowsNumber = rowNumber;
            return result;
        }

        /// <summary>
        /// Builds SELECT COUNT(*) FROM the table with the same WHERE construction as Execute, so
        /// for a given filter it counts the same rows the paged query draws from.
        /// </summary>
        public int GetNumberOfRows(IDictionary<string, object> filter)
        {
            StringBuilder commandTextBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSourceDef = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            // Stays null when there is no filter, hence the guard before AddRange.
            OleDbParameter[] parameterCollection = null;
            int counter = 0;
            int totalRowNumber = 0;
            #region prepare SqlCommand

            // Preparing SQL Command.
            commandTextBuilder.AppendFormat("SELECT\tCOUNT(*)\n" + "FROM\t{0}\n", dataSourceDef.TableName);
            if (filter != null && filter.Count > 0)
            {
                parameterCollection = new OleDbParameter[filter.Count];
                commandTextBuilder.Append("WHERE\t");
                foreach (var fi in filter.Keys)
                {
                    commandTextBuilder.AppendFormat("[{0}] = ? AND ", fi);

                    DbTableColumn tableColumn = dataSourceDef.TableSchema.Columns[fi];
                    parameterCollection[counter] = new OleDbParameter();
                    parameterCollection[counter].ParameterName = fi;
                    parameterCollection[counter].DbType = tableColumn.DbType;
                    parameterCollection[counter].Size = tableColumn.Size;
                    parameterCollection[counter].Value = filter[fi];

                    counter++;
                }

                commandTextBuilder.Remove(commandTextBuilder.Length - 5, 5);
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, commandTextBuilder.ToString());
            command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
            if (parameterCollection != null)
            {
                command.Parameters.AddRange(parameterCollection);
            }
            #endregion prepare SqlCommand

            try
            {
                // The scalar is unboxed as int. If the query fails and errors are ignored, 0 is
                // returned.
                totalRowNumber = (int)dataProvider.ExecuteScalar(command);
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table {0}.", dataSourceDef.TableName), err);
                if (!dataSourceDef.IgnoreDataSourceErrors)
                {
                    throw err;
                }
            }

            return totalRowNumber;
        }
        #endregion Select operations

        #region Load Operation

        /// <summary>
        /// Passes a null orderBy to the overload that takes one.
        /// </summary>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber)
        {
            LoadDataTable(table, filter, pageSize, pageNumber, null);
        }

        /// <summary>
        /// Loads the page into table through one delegate while the other counts matching rows.
        /// Both run through RunOnTwoThreads, and the count is copied to the out parameter
        /// afterwards.
        /// </summary>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            int rowNumber = 0;
            ThreadStart contentThreadStart = new ThreadStart(
                () =>
                {
                    LoadDataTable(table, filter, pageSize, pageNumber);
                }
            );
            ThreadStart countThreadStart = new ThreadStart(
                () =>
                {
                    rowNumber = GetNumberOfRows(filter);
                }
            );
            RunOnTwoThreads(contentThreadStart, countThreadStart);

            totalRowsNumber = rowNumber;
        }

        /// <summary>
        /// Same as the overload above, with orderBy forwarded to the load.
        /// </summary>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            int rowNumber = 0;
            ThreadStart contentThreadStart = new ThreadStart(
                () =>
                {
                    LoadDataTable(table, filter, pageSize, pageNumber, orderBy);
                }
            );
            ThreadStart countThreadStart = new ThreadStart(
                () =>
                {
                    rowNumber = GetNumberOfRows(filter);
                }
            );
            RunOnTwoThreads(contentThreadStart, countThreadStart);

            totalRowsNumber = rowNumber;
        }

        #endregion Load Operation

        #region Insert, Delete & Update operations

        #region Insert Command
        /// <summary>
        /// Builds INSERT INTO table([col], ...) VALUES (?, ...) from the keys of tableData. If the
        /// schema has an auto-increment column, a SELECT of that column is appended that matches
        /// the same values and SCOPE_IDENTITY(), and its value is what ExecuteScalar returns.
        /// Example: {A: 1, B: 2} with auto-increment Id gives "...VALUES\t(?,
        /// ?)\nSELECT\tId\nFROM\tT\nWHERE\t[A] = ? AND [B] = ? AND [Id] = SCOPE_IDENTITY()" with
        /// four parameters: A, B, A, B.
        /// </summary>
        public object ExecuteInsert(IDictionary<string, object> tableData)
        {
            StringBuilder commandTextBuilder = new StringBuilder();
            StringBuilder valueListStringBuilder = new StringBuilder();
            StringBuilder whereClauseInScriptionStringBuilder = new StringBuilder();
            OleDbParameter[] insertCommandParameters = new OleDbParameter[tableData.Count];
            OleDbParameter[] whereClauseParameters = null;
            DbTableDataSourceDefinition def = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int counter = 0;
            object returnObject = null;

            #region prepare SqlCommand
            // Only the first auto-increment column in the schema is used.
            DbTableColumn autoIncrementColumn = def.TableSchema.Columns.Where(c => c.IsAutoIncrement).FirstOrDefault();
            if (autoIncrementColumn != null)
            {
                // Allocated only when the key-returning SELECT will be appended; otherwise it
                // stays null and is skipped when parameters are added.
                whereClauseParameters = new OleDbParameter[tableData.Keys.Count];
            }

            // Preparing SQL Command.
            commandTextBuilder.AppendFormat("INSERT\tINTO {0}(", def.TableName);
            foreach (var keyvalue in tableData.Keys)
            {
                commandTextBuilder.AppendFormat("[{0}], ", keyvalue);
                valueListStringBuilder.Append("?, ");
                DbTableColumn tableColumn = def.TableSchema.Columns[keyvalue];
                
                // Each column gets two separate parameter objects, one for VALUES and one for the
                // SELECT's WHERE, both stored at the same counter index.
                if (autoIncrementColumn != null)
                {
                    whereClauseInScriptionStringBuilder.AppendFormat("[{0}] = ? AND ", keyvalue);
                    whereClauseParameters[counter] = new OleDbParameter();
                    whereClauseParameters[counter].ParameterName = keyvalue;
                    whereClauseParameters[counter].DbType = tableColumn.DbType;
                    whereClauseParameters[counter].Size = tableColumn.Size;
                    whereClauseParameters[counter].Value = tableData[keyvalue];
                }

                insertCommandParameters[counter] = new OleDbParameter();
                insertCommandParameters[counter].ParameterName = keyvalue;
                insertCommandParameters[counter].DbType = tableColumn.DbType;
                insertCommandParameters[counter].Size = tableColumn.Size;
                insertCommandParameters[counter].Value = tableData[keyvalue];

                counter++;
            }

            // Trims the trailing ", " from both lists. tableData must have at least one key: with
            // none, the Remove on the empty value list throws ArgumentOutOfRangeException before
            // the try, so IgnoreDataSourceErrors does not cover it.
            commandTextBuilder.Remove(commandTextBuilder.Length - 2, 2);
            valueListStringBuilder.Remove(valueListStringBuilder.Length - 2, 2);
            commandTextBuilder.AppendFormat(")\n" + "VALUES\t({0})\n", valueListStringBuilder);
            if (autoIncrementColumn != null)
            {
                whereClauseInScriptionStringBuilder.Remove(whereClauseInScriptionStringBuilder.Length - 5, 5);
                commandTextBuilder.AppendFormat("SELECT\t{0}\n" + "FROM\t{1}\n" + "WHERE\t", autoIncrementColumn.ColumnName, def.TableName);
                commandTextBuilder.Append(whereClauseInScriptionStringBuilder);
                commandTextBuilder.AppendFormat(" AND [{0}] = SCOPE_IDENTITY()", autoIncrementColumn.ColumnName);
            }

            #endregion prepare SqlCommand


            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, commandTextBuilder.ToString());
                command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
                // Insert parameters go in first and the WHERE copies second, matching the order of
                // the placeholders in the text.
                command.Parameters.AddRange(insertCommandParameters);

                if (whereClauseParameters != null)
                {
                    command.Parameters.AddRange(whereClauseParameters);
                }

                returnObject = dataProvider.ExecuteScalar(command);

                // A DBNull from the query is reported as null.
                if (System.DBNull.Value.Equals(returnObject))
                {
                    returnObject = null;
                }

                // Always reports one row, and only after ExecuteScalar succeeded; a failure that
                // is ignored raises no event.
                this.OnInserted(1);
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to insert data to the table {0}.", def.TableName), err);
                if (!def.IgnoreDataSourceErrors)
                {
                    throw err;
                }
            }

            return returnObject;
        }

        public event DbTableDataSourceStatusEventHandler Inserted;

        protected virtual void OnInserted(int rowsEffected)
        {
            if (this.Inserted != null)
            {
                this.Inserted(this, new DbTableDataSourceStatusEventArgs(rowsEffected));
            }
        }
        #endregion Insert Command

        #region Delete Command
        /// <summary>
        /// Builds DELETE FROM the table with the same AND-joined equality filter as the selects. A
        /// null or empty filter produces no WHERE clause, so every row of the table is deleted.
        /// Returns the affected row count, held in rowInsertedNumber, or 0 when a failure is
        /// ignored.
        /// </summary>
        public int ExecuteDelete(IDictionary<string, object> filter)
        {
            StringBuilder commandTextBuilder = new StringBuilder();
            OleDbParameter[] parameterCollection = null;
            DbTableDataSourceDefinition def = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int counter = 0;
            int rowInsertedNumber = 0;

            #region prepare SqlCommand
            // Preparing SQL Command.
            commandTextBuilder.AppendFormat("DELETE\n" + "FROM\t{0}\n", def.TableName);
            if (filter != null && filter.Count > 0)
            {
                parameterCollection = new OleDbParameter[filter.Count];
                commandTextBuilder.Append("WHERE\t");
                foreach (var keyvalue in filter.Keys)
                {
                    commandTextBuilder.AppendFormat("[{0}] = ? AND ", keyvalue);

                    DbTableColumn tableColumn = def.TableSchema.Columns[keyvalue];
                    parameterCollection[counter] = new OleDbParameter();
                    parameterCollection[counter].ParameterName = keyvalue;
                    parameterCollection[counter].DbType = tableColumn.DbType;
                    parameterCollection[counter].Size = tableColumn.Size;
                    parameterCollection[counter].Value = filter[keyvalue];

                    counter++;
                }

                commandTextBuilder.Remove(commandTextBuilder.Length - 5, 5);
            }

            #endregion prepare SqlCommand

            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, commandTextBuilder.ToString());
                command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
                if (parameterCollection != null)
                {
                    command.Parameters.AddRange(parameterCollection);
                }
                
                rowInsertedNumber = dataProvider.ExecuteNonQuery(command);

                // Raised only after the command succeeds, with the provider's affected-row count.
                this.OnDeleted(rowInsertedNumber);
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to delete data from the table {0}.", def.TableName), err);
                if (!def.IgnoreDataSourceErrors)
                {
                    throw err;
                }
            }
            
            return rowInsertedNumber;
        }

        public event DbTableDataSourceStatusEventHandler Deleted;

        protected virtual void OnDeleted(int rowsEffected)
        {
            if (this.Deleted != null)
            {
                this.Deleted(this, new DbTableDataSourceStatusEventArgs(rowsEffected));
            }
        }
        #endregion Delete Command

        #region Update Command
        /// <summary>
        /// Builds UPDATE table SET [col] = ?, ... from tableData, with an optional WHERE from
        /// filter. Example: tableData {A, B} and filter {Id} give "UPDATE\tT\nSET\t[A] = ?,\n\t[B]
        /// = ?\nWHERE\t[Id] = ?" with parameters A, B and Id in that order. A null or empty filter
        /// updates every row.
        /// </summary>
        public int ExecuteUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            StringBuilder commandTextBuilder = new StringBuilder();
            OleDbParameter[] updateCommandParameters = new OleDbParameter[tableData.Count];
            OleDbParameter[] whereClauseParameters = null;
            DbTableDataSourceDefinition def = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int counter = 0;
            int rowInsertedNumber = 0;
            #region prepare SqlCommand
            // Preparing SQL Command.
            commandTextBuilder.AppendFormat("UPDATE\t{0}\n" + "SET\t", def.TableName);
            foreach (var keyvalue in tableData.Keys)
            {
                commandTextBuilder.AppendFormat("[{0}] = ?,\n\t", keyvalue);

                DbTableColumn tableColumn = def.TableSchema.Columns[keyvalue];
                updateCommandParameters[counter] = new OleDbParameter();
                updateCommandParameters[counter].ParameterName = keyvalue;
                updateCommandParameters[counter].DbType = tableColumn.DbType;
                updateCommandParameters[counter].Size = tableColumn.Size;
                updateCommandParameters[counter].Value = tableData[keyvalue];
                counter++;
            }
            // Drops the final ",\n\t" (three characters), which assumes tableData had at least one
            // key.
            commandTextBuilder.Remove(commandTextBuilder.Length - 3, 3);

            if (filter != null && filter.Count > 0)
            {
                commandTextBuilder.Append("\nWHERE\t");
                whereClauseParameters = new OleDbParameter[filter.Count];
                // The counter restarts because the WHERE parameters go into their own array.
                counter = 0;
                foreach (var fi in filter.Keys)
                {
                    commandTextBuilder.AppendFormat("[{0}] = ? AND ", fi);

                    DbTableColumn tableColumn = def.TableSchema.Columns[fi];
                    whereClauseParameters[counter] = new OleDbParameter();
                    whereClauseParameters[counter].ParameterName = fi;
                    whereClauseParameters[counter].DbType = tableColumn.DbType;
                    whereClauseParameters[counter].Size = tableColumn.Size;
                    whereClauseParameters[counter].Value = filter[fi];
                    counter++;
                }

                commandTextBuilder.Remove(commandTextBuilder.Length - 5, 5);
            }

            #endregion prepare SqlCommand

            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, commandTextBuilder.ToString());
                command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
                // SET values are added first and WHERE values second, matching the placeholders.
                command.Parameters.AddRange(updateCommandParameters);
                if (whereClauseParameters != null)
                {
                    command.Parameters.AddRange(whereClauseParameters);
                }

                rowInsertedNumber = dataProvider.ExecuteNonQuery(command);

                // Raised with the affected row count, and only after a successful run.
                this.OnUpdated(rowInsertedNumber);
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to update the table {0}.", def.TableName), err);
                if (!def.IgnoreDataSourceErrors)
                {
                    throw err;
                }
            }

            return rowInsertedNumber;
        }

        public event DbTableDataSourceStatusEventHandler Updated;

        protected virtual void OnUpdated(int rowsEffected)
        {
            if (this.Updated != null)
            {
                this.Updated(this, new DbTableDataSourceStatusEventArgs(rowsEffected));
            }
        }
        #endregion Update Command

        #region InsertOrUpdate Command
        /// <summary>
        /// Builds one T-SQL batch: IF NOT EXISTS (SELECT TOP 1 * FROM table WHERE filter), INSERT
        /// the filter and tableData columns, ELSE UPDATE the tableData columns WHERE filter. It can
        /// end with a SELECT of the auto-increment column WHERE filter. Example: filter {K} and
        /// tableData {A} give placeholders K (exists), K and A (insert), A (set), K (update where),
        /// and K again for the SELECT. filter must have at least one key, because every clause
        /// relies on it and each trim assumes a trailing separator.
        /// </summary>
        public object ExecuteInsertOrUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            StringBuilder commandTextBuilder = new StringBuilder();
            StringBuilder insertCommandTextBuilder = new StringBuilder();
            StringBuilder insertValuesStringBuilder = new StringBuilder();
            StringBuilder updateCommandTextBuilder = new StringBuilder();
            StringBuilder wheresStringBuilder = new StringBuilder();

            List<OleDbParameter> whereParameterCollection = new List<OleDbParameter>();
            List<OleDbParameter> insertValueParameterCollection = new List<OleDbParameter>();
            List<OleDbParameter> updateCommandParametersCollection = new List<OleDbParameter>();
            List<OleDbParameter> whereValueParameterCollection = new List<OleDbParameter>();
            List<OleDbParameter> whereClauseInScriptionParameterCollection = new List<OleDbParameter>();

            DbTableDataSourceDefinition def = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            // Starts at 0, so a failure swallowed by IgnoreDataSourceErrors returns 0 rather than
            // null.
            object returnObject = 0;

            DbTableColumn autoIncrementColumn = def.TableSchema.Columns.Where(c => c.IsAutoIncrement).FirstOrDefault();
            #region prepare SqlCommand
            // Preparing Where Clause
            commandTextBuilder.Append("IF NOT EXISTS\n");
            commandTextBuilder.AppendFormat("(\n\tSELECT\tTOP 1 *\n\tFROM\t{0}\n\tWHERE\t", def.TableName);

            insertCommandTextBuilder.AppendFormat("INSERT\tINTO {0}(", def.TableName);
            updateCommandTextBuilder.AppendFormat("UPDATE\t{0}\n\tSET\t", def.TableName);
            wheresStringBuilder.Append("WHERE\t");

            // Filter values are written into the INSERT as well, so an inserted row matches the
            // existence test.
            foreach (var fi in filter.Keys)
            {
                commandTextBuilder.AppendFormat("[{0}] = ? AND ", fi);
                wheresStringBuilder.AppendFormat("[{0}] = ? AND ", fi);

                insertCommandTextBuilder.AppendFormat("[{0}], ", fi);
                insertValuesStringBuilder.AppendFormat("?, ", fi);

                DbTableColumn tableColumn = def.TableSchema.Columns[fi];
                // Every placeholder needs its own parameter object, because one OleDbParameter
                // instance cannot be added to a parameter collection twice; CloneParameter makes
                // the copies.
                OleDbParameter whereClauseParameter = new OleDbParameter(fi, tableColumn.DbType);
                whereClauseParameter.ParameterName = fi;
                whereClauseParameter.DbType = tableColumn.DbType;
                whereClauseParameter.Size = tableColumn.Size;
                whereClauseParameter.Value = filter[fi];
                whereParameterCollection.Add(whereClauseParameter);
                updateCommandParametersCollection.Add(CloneParameter(whereClauseParameter));
                insertValueParameterCollection.Add(CloneParameter(whereClauseParameter));

                if (autoIncrementColumn != null)
                {
                    whereClauseInScriptionParameterCollection.Add(CloneParameter(whereClauseParameter));
                }
            }

            commandTextBuilder.Remove(commandTextBuilder.Length - 5, 5);
            wheresStringBuilder.Remove(wheresStringBuilder.Length - 5, 5);

            // tableData columns follow the filter columns in the INSERT list, so a key present in
            // both appears twice in that list.
            foreach (var keyvalue in tableData.Keys)
            {
                insertCommandTextBuilder.AppendFormat("[{0}], ", keyvalue);
                insertValuesStringBuilder.AppendFormat("?, ", keyvalue);
                updateCommandTextBuilder.AppendFormat("[{0}] = ?,\n\t\t", keyvalue);

                DbTableColumn tableColumn = def.TableSchema.Columns[keyvalue];
                OleDbParameter tableDataParameter = new OleDbParameter();
                tableDataParameter.ParameterName = keyvalue;
                tableDataParameter.DbType = tableColumn.DbType;
                tableDataParameter.Size = tableColumn.Size;
                tableDataParameter.Value = tableData[keyvalue];

                insertValueParameterCollection.Add(tableDataParameter);
                whereValueParameterCollection.Add(CloneParameter(tableDataParameter));
            }

            insertCommandTextBuilder.Remove(insertCommandTextBuilder.Length - 2, 2);
            insertValuesStringBuilder.Remove(insertValuesStringBuilder.Length - 2, 2);
            // Removes the trailing ",\n\t\t" (four characters) from the SET list.
            updateCommandTextBuilder.Remove(updateCommandTextBuilder.Length - 4, 4);

            // The ")" after {0} closes the column list opened by "INSERT\tINTO table(".
            commandTextBuilder.AppendFormat("\n)\n\t{0})\n" + "\tVALUES\t({1})\n" + "ELSE\n\t", insertCommandTextBuilder, insertValuesStringBuilder);
            commandTextBuilder.AppendFormat("{0}\n\t", updateCommandTextBuilder);
            commandTextBuilder.AppendFormat("{0}\n", wheresStringBuilder);

            // The key is looked up by the filter values, not by SCOPE_IDENTITY, so it comes back
            // after an insert and after an update alike. If several rows match, ExecuteScalar
            // yields the first.
            if (autoIncrementColumn != null)
            {
                commandTextBuilder.AppendFormat("SELECT\t{0}\n" + "FROM\t{1}\n", autoIncrementColumn.ColumnName, def.TableName);
                commandTextBuilder.Append(wheresStringBuilder);
            }

            #endregion prepare SqlCommand

            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, commandTextBuilder.ToString());
                command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
                // Add order decides the binding: filter (exists test), filter plus tableData
                // (insert), whereValueParameterCollection for SET,
                // updateCommandParametersCollection for the UPDATE's WHERE, then filter again for
                // the SELECT. The list names don't follow the clause they feed; only their order
                // counts.
                command.Parameters.AddRange(whereParameterCollection.ToArray());
                command.Parameters.AddRange(insertValueParameterCollection.ToArray());
                command.Parameters.AddRange(whereValueParameterCollection.ToArray());
                command.Parameters.AddRange(updateCommandParametersCollection.ToArray());
                command.Parameters.AddRange(whereClauseInScriptionParameterCollection.ToArray());

                returnObject = dataProvider.ExecuteScalar(command);

                if (System.DBNull.Value.Equals(returnObject))
                {
                    returnObject = null;
                }

                // Reports one row whether the batch inserted or updated.
                this.OnUpdated(1);
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to insert data to or update the table {0}.", def.TableName), err);
                if (!def.IgnoreDataSourceErrors)
                {
                    throw err;
                }
            }

            return returnObject;
        }

        /// <summary>
        /// Returns a separate copy through OleDbParameter's ICloneable implementation, so it can be
        /// added to a collection apart from the source.
        /// </summary>
        private static OleDbParameter CloneParameter(OleDbParameter parameter)
        {
            return (OleDbParameter)((ICloneable)parameter).Clone();
        }
        #endregion InsertOrUpdate Command
        #endregion Insert, Delete & Update operations

        #endregion IDbTableDataSourceExecutor
    }
}
