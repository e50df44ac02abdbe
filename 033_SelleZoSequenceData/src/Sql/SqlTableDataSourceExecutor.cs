using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading;
using SelleZo.Sequence.Diagnostics;

namespace SelleZo.Sequence.Data.Sql
{
    /// <summary>
    /// SqlTableDataSourceExecutor class.
    /// </summary>
    public class SqlTableDataSourceExecutor : SqlDataSourceExecutor, IDbTableDataSourceExecutor, IDbTableDataSourceExecutorEx
    {
        /// <summary>
        /// Internal, so only code in this assembly creates instances; every method later casts the
        /// stored definition back to DbTableDataSourceDefinition to read schema, table, column
        /// metadata and error settings.
        /// </summary>
        internal SqlTableDataSourceExecutor(DbTableDataSourceDefinition dbDataSourceDefinition)
            : base(dbDataSourceDefinition)
        {
        }

        /// <summary>
        /// Doubles each closing bracket so a column name cannot end the bracketed identifier early:
        /// a]b becomes a]]b and is written as [a]]b]. A null name returns null, which the format
        /// calls below write as empty text.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return name == null ? null : name.Replace("]", "]]");
        }

        #region IDbTableDataSourceExecutor Members

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public object Execute(IDictionary<string, object> filter)
        {
            // Passes a null orderBy, so no ORDER BY clause is appended and row order is left to
            // the server.
            return this.Execute(filter, null);
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns></returns>
        public object Execute(IDictionary<string, object> filter, string orderBy)
        {
            StringBuilder queryBuilder = new StringBuilder();
            // All per-table settings (schema, table, column types, ReturnType,
            // IgnoreDataSourceErrors) are read from this cast definition.
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            SqlParameter[] prms = null;
            int i = 0;
            object result = null;
            string useNoLock = string.Empty;

            // When UseNoLock is true the WITH(NOLOCK) table hint is added, so the read takes no
            // shared locks and can see uncommitted rows; otherwise the empty string leaves just a
            // trailing space after the table name.
            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // Schema and table names are placed inside brackets as stored in the definition; only
            // column names go through EscapeIdentifier.
            queryBuilder.AppendFormat("SELECT\t*\nFROM\t[{0}].[{1}] {2}\n", dataSource.SchemaName, dataSource.TableName, useNoLock);
            // A null or empty filter produces no WHERE clause and no parameters, so every row of
            // the table is selected.
            if (filter != null && filter.Count > 0)
            {
                prms = new SqlParameter[filter.Count];

                queryBuilder.Append("WHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    // Each key becomes a [column] = @pN AND term, with N taken from the running
                    // counter so the clause text and the parameter array stay aligned; keys Id and
                    // Name give [Id] = @p0 AND [Name] = @p1 AND.
                    queryBuilder.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    // Type and size are looked up with the raw, unescaped key, so every filter key
                    // must match a column name in the table schema.
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    prms[i] = new SqlParameter();
                    // The name is set without the @ sign; SqlParameter accepts both forms, so it
                    // still binds to @pN in the text.
                    prms[i].ParameterName = "p" + i;
                    prms[i].DbType = column.DbType;
                    prms[i].Size = column.Size;
                    prms[i].Value = this.FixNull(filter[columnName]);

                    i++;
                }
                // Drops the last five characters, the trailing AND with its spaces, so the example
                // above ends with [Name] = @p1.
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }

            // orderBy is appended as raw SQL text, so callers must pass a valid ORDER BY
            // expression list such as a column name optionally followed by DESC.
            if (!string.IsNullOrEmpty(orderBy))
            {
                queryBuilder.AppendFormat("\nORDER\tBY {0}", orderBy);
            }

            // The command is created outside the try block, so a failure here is neither logged
            // nor subject to IgnoreDataSourceErrors.
            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            if (prms != null && prms.Length > 0)
            {
                command.Parameters.AddRange(prms);
            }

            try
            {
                // The NotSupportedException for other return types is thrown inside the try, so it
                // is logged too and, with IgnoreDataSourceErrors set, swallowed so that null is
                // returned.
                switch (dataSource.ReturnType)
                {
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(command);
                        break;
                    case DbReturnType.DataReader:
                        // CloseConnection ties the connection to the returned reader; the caller
                        // owns the reader and must close or dispose it to release the connection.
                        result = dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                        break;
                    default:
                        throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for SqlTableDataSourceExecutor.");
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                // When IgnoreDataSourceErrors is true the exception is dropped after logging and
                // the method returns whatever result holds, which is null on failure.
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns></returns>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber)
        {
            // Passes a null orderBy, which the paged overload replaces with the constant @orderBy
            // sort key.
            return this.Execute(filter, pageSize, pageNumber, null);
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        /// <returns></returns>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            // These locals are captured by the two delegates below; each delegate writes only its
            // own variable, so the two never assign the same one.
            int rowNumber = 0;
            object result = null;

            // The page query runs through the non-out overload, so paging, error logging and the
            // ReturnType choice behave exactly as for a single call.
            ThreadStart loadDataThreadStart = new ThreadStart(() =>
            {
                result = this.Execute(filter, pageSize, pageNumber);
            });

            // The count uses the same filter but ignores paging, so it reports the total number of
            // matching rows across all pages.
            ThreadStart getCountThreadStart = new ThreadStart(() =>
                {
                    rowNumber = this.GetNumberOfRows(filter);
                });

            // Both locals are read right after this call, so their values are only complete if
            // RunOnTwoThreads waits for both delegates before returning.
            RunOnTwoThreads(loadDataThreadStart, getCountThreadStart);

            // If the count fails and errors are ignored, GetNumberOfRows returns 0 and that
            // becomes the total.
            totalRowsNumber = rowNumber;
            return result;
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns></returns>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy)
        {
            // Paged select: a CTE numbers the filtered rows and the outer query keeps one page,
            // returned as a DataSet or DataReader by ReturnType.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            SqlParameter[] prms = null;
            int i = 0;
            object result = null;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // With no caller ordering, the window clause orders by the @orderBy parameter, later
            // bound to the constant 1, so every row has the same sort key and the numbering
            // follows no particular column.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "@orderBy";
            }

            queryBuilder.Append("WITH TempTable AS\n(\n\t");
            // TOP (@pageSize * @pageNumber) limits the inner set to the rows up to the end of the
            // requested page; for pageSize 20 and pageNumber 3 it keeps at most 60 numbered rows.
            queryBuilder.AppendFormat("SELECT TOP (@pageSize * @pageNumber) ROW_NUMBER() OVER (ORDER BY {0}) AS Row, *\n\t", orderBy);
            queryBuilder.AppendFormat("FROM [{0}].[{1}] {2}", dataSource.SchemaName, dataSource.TableName, useNoLock);
            if (filter != null && filter.Count > 0)
            {
                // Three slots beyond the filter parameters are reserved for @pageSize, @pageNumber
                // and @orderBy.
                prms = new SqlParameter[filter.Count + 3];

                queryBuilder.Append("\n\tWHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    // Filter parameters are named p0, p1 and so on; they cannot collide with the
                    // three paging parameters, whose names are words.
                    queryBuilder.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    object columnValue = this.FixNull(filter[columnName]);
                    prms[i] = new SqlParameter();
                    prms[i].ParameterName = "p" + i;
                    prms[i].DbType = column.DbType;
                    prms[i].Size = column.Size;
                    prms[i].Value = columnValue;

                    i++;
                }
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }
            else
            {
                // Without a filter the array holds only the three paging parameters and i stays 0,
                // so they land in slots 0 to 2.
                prms = new SqlParameter[3];
            }

            // The outer query keeps rows (pageNumber - 1) * pageSize + 1 through pageNumber *
            // pageSize; with 20 and 3 that is rows 41 to 60. Page numbers therefore start at 1,
            // and pageNumber 0 selects nothing.
            queryBuilder.Append("\n)\nSELECT\t*\nFROM\tTempTable\nWHERE\tRow BETWEEN (@pageNumber - 1) * @pageSize + 1 AND @pageNumber * @pageSize");

            // i now equals the number of filter parameters, so the paging parameters fill exactly
            // the three reserved slots at the end.
            prms[i] = new SqlParameter("@pageSize", DbType.Int32);
            prms[i + 1] = new SqlParameter("@pageNumber", DbType.Int32);
            prms[i + 2] = new SqlParameter("@orderBy", DbType.Int32);

            prms[i].Value = pageSize;
            prms[i + 1].Value = pageNumber;
            // The @orderBy parameter is added even when the caller passed an ORDER BY, in which
            // case the SQL text no longer refers to it.
            prms[i + 2].Value = 1;

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            // Every slot is filled at this point, so the array is added without the emptiness
            // check used elsewhere.
            command.Parameters.AddRange(prms);

            try
            {
                switch (dataSource.ReturnType)
                {
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(command);
                        break;
                    case DbReturnType.DataReader:
                        result = dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                        break;
                    default:
                        throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for SqlTableDataSourceExecutor.");
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            // Returns null when the query failed and IgnoreDataSourceErrors is set.
            return result;
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        /// <returns></returns>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            // Same two-delegate pattern as the overload without orderBy: one delegate loads the
            // page with the given ordering while the other counts all matching rows.
            int rowNumber = 0;
            object result = null;

            ThreadStart loadDataThreadStart = new ThreadStart(() =>
            {
                result = this.Execute(filter, pageSize, pageNumber, orderBy);
            });

            ThreadStart getCountThreadStart = new ThreadStart(() =>
            {
                rowNumber = this.GetNumberOfRows(filter);
            });

            // result and rowNumber are read right after this call, so both must have been written
            // by the time it returns.
            RunOnTwoThreads(loadDataThreadStart, getCountThreadStart);

            totalRowsNumber = rowNumber;
            return result;
        }

        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public int GetNumberOfRows(IDictionary<string, object> filter)
        {
            // Counts the rows that match an equality filter, using the same WHERE construction as
            // the unpaged select.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            SqlParameter[] prms = null;
            int i = 0;
            int result = 0;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // COUNT(*) over the filtered table; the NOLOCK hint applies here as well, so the count
            // can include uncommitted rows.
            queryBuilder.AppendFormat("SELECT\tCOUNT(*)\nFROM\t[{0}].[{1}] {2}\n", dataSource.SchemaName, dataSource.TableName, useNoLock);
            if (filter != null && filter.Count > 0)
            {
                prms = new SqlParameter[filter.Count];

                queryBuilder.Append("WHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    queryBuilder.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    object columnValue = this.FixNull(filter[columnName]);
                    prms[i] = new SqlParameter();
                    prms[i].ParameterName = "p" + i;
                    prms[i].DbType = column.DbType;
                    prms[i].Size = column.Size;
                    prms[i].Value = columnValue;

                    i++;
                }
                // Strips the trailing AND left by the loop above.
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            if (prms != null && prms.Length > 0)
            {
                command.Parameters.AddRange(prms);
            }

            try
            {
                // COUNT(*) returns an SQL int, so the scalar is unboxed straight to int; when an
                // error is ignored the method returns 0.
                result = (int)dataProvider.ExecuteScalar(command);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public int GetNumberOfRows(DbDataSourceExecutionFilter filter)
        {
            // Same count, but the WHERE clause comes from AddFilterToQuery, which supports all
            // comparison operators and qualifies columns with schema and table.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            List<SqlParameter> prms = null;
            int i = 0;
            int result = 0;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            queryBuilder.AppendFormat("SELECT\tCOUNT(*)\nFROM\t[{0}].[{1}] {2}\n", dataSource.SchemaName, dataSource.TableName, useNoLock);
            prms = new List<SqlParameter>();
            // An empty prefix is used because the FROM line already ends with a newline; i starts
            // at 0, so the filter parameters are named p0 upward.
            this.AddFilterToQuery(dataSource, filter, queryBuilder, prms, ref i, string.Empty);

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            // prms is never null here; the Count check skips AddRange when the filter added no
            // parameters, for example when every item is IS NULL or IS NOT NULL.
            if (prms != null && prms.Count > 0)
            {
                command.Parameters.AddRange(prms.ToArray());
            }

            try
            {
                result = (int)dataProvider.ExecuteScalar(command);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Gets the number of rows.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public int GetNumberOfRows(DbDataSourceRelationExecutionFilter filter)
        {
            // Counts rows of the joined query used by ExecuteWithRelations, so the total matches
            // what the relation overloads page through.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            List<SqlParameter> prms = null;
            int i = 0;
            int result = 0;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            queryBuilder.AppendFormat("SELECT\tCOUNT(*)\nFROM\t[{0}].[{1}] {2}\n", dataSource.SchemaName, dataSource.TableName, useNoLock);
            // Joins are written before the filter so the relation aliases used in the WHERE clause
            // exist; COUNT(*) counts joined rows, so a base row matching several related rows is
            // counted once per match.
            this.AddRelationsToQuery(dataSource, queryBuilder, string.Empty);
            prms = new List<SqlParameter>();
            this.AddFilterToQuery(dataSource, filter, queryBuilder, prms, ref i, string.Empty);

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            if (prms != null && prms.Count > 0)
            {
                command.Parameters.AddRange(prms.ToArray());
            }

            try
            {
                result = (int)dataProvider.ExecuteScalar(command);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Loads the data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filter">The filter.</param>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter)
        {
            // Same unpaged select as Execute, but the provider fills the caller's DataTable
            // instead of returning a result, so ReturnType is not consulted.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            SqlParameter[] prms = null;
            int i = 0;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // Uses SELECT *, so the DataTable receives every column of the table, in the table's
            // column order.
            queryBuilder.AppendFormat("SELECT\t*\nFROM\t[{0}].[{1}] {2}\n", dataSource.SchemaName, dataSource.TableName, useNoLock);
            if (filter != null && filter.Count > 0)
            {
                prms = new SqlParameter[filter.Count];

                queryBuilder.Append("WHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    queryBuilder.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    prms[i] = new SqlParameter();
                    prms[i].ParameterName = "p" + i;
                    prms[i].DbType = column.DbType;
                    prms[i].Size = column.Size;
                    prms[i].Value = this.FixNull(filter[columnName]);

                    i++;
                }
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            if (prms != null && prms.Length > 0)
            {
                command.Parameters.AddRange(prms);
            }

            try
            {
                // When an error is ignored, the table keeps whatever rows the provider had loaded
                // before the failure.
                dataProvider.LoadDataTable(command, table);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Loads the data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber)
        {
            // Passes a null orderBy, which the paged overload replaces with the constant @orderBy
            // sort key.
            this.LoadDataTable(table, filter, pageSize, pageNumber, null);
        }

        /// <summary>
        /// Loads the data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            // Only the count comes back through a captured local; the page itself is written into
            // the table object that both the caller and the delegate share.
            int rowNumber = 0;

            // Loads the page into table through the overload without a total, while the other
            // delegate counts matching rows.
            ThreadStart loadDataThreadStart = new ThreadStart(() =>
            {
                this.LoadDataTable(table, filter, pageSize, pageNumber);
            });

            ThreadStart getCountThreadStart = new ThreadStart(() =>
            {
                rowNumber = this.GetNumberOfRows(filter);
            });

            // totalRowsNumber is assigned after this call, so it relies on the count delegate
            // having finished by then.
            RunOnTwoThreads(loadDataThreadStart, getCountThreadStart);

            totalRowsNumber = rowNumber;
        }

        /// <summary>
        /// Loads the data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy)
        {
            // Paged variant of LoadDataTable: the same CTE and paging parameters as the paged
            // Execute, with the result loaded into the caller's DataTable.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            SqlParameter[] prms = null;
            int i = 0;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // A missing orderBy is replaced by the @orderBy parameter bound to 1, so the numbering
            // follows no particular column.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "@orderBy";
            }

            queryBuilder.Append("WITH TempTable AS\n(\n\t");
            // The Row column produced by ROW_NUMBER is part of the outer SELECT * and therefore
            // also appears as a column in the loaded table.
            queryBuilder.AppendFormat("SELECT TOP (@pageSize * @pageNumber) ROW_NUMBER() OVER (ORDER BY {0}) AS Row, *\n\t", orderBy);
            queryBuilder.AppendFormat("FROM [{0}].[{1}] {2}", dataSource.SchemaName, dataSource.TableName, useNoLock);
            if (filter != null && filter.Count > 0)
            {
                // Three extra slots are reserved for the paging parameters, which are filled after
                // the filter loop.
                prms = new SqlParameter[filter.Count + 3];

                queryBuilder.Append("\n\tWHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    queryBuilder.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    prms[i] = new SqlParameter();
                    prms[i].ParameterName = "p" + i;
                    prms[i].DbType = column.DbType;
                    prms[i].Size = column.Size;
                    prms[i].Value = this.FixNull(filter[columnName]);

                    i++;
                }
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }
            else
            {
                // Without a filter, only the three paging parameters are bound and they occupy
                // slots 0 to 2.
                prms = new SqlParameter[3];
            }

            queryBuilder.Append("\n)\nSELECT\t*\nFROM\tTempTable\nWHERE\tRow BETWEEN (@pageNumber - 1) * @pageSize + 1 AND @pageNumber * @pageSize");

            // i equals the filter count here, so the paging parameters go right after the filter
            // parameters.
            prms[i] = new SqlParameter("@pageSize", DbType.Int32);
            prms[i + 1] = new SqlParameter("@pageNumber", DbType.Int32);
            prms[i + 2] = new SqlParameter("@orderBy", DbType.Int32);

            prms[i].Value = pageSize;
            prms[i + 1].Value = pageNumber;
            prms[i + 2].Value = 1;

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            command.Parameters.AddRange(prms);

            try
            {
                // The provider fills table from this command; on an ignored error the table is
                // left as loaded so far.
                dataProvider.LoadDataTable(command, table);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Loads the data table.
        /// </summary>
        /// <param name="table">The table.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            // Runs the ordered paged load and the count side by side; the table receives the page
            // and the out value receives the total.
            int rowNumber = 0;

            ThreadStart loadDataThreadStart = new ThreadStart(() =>
            {
                this.LoadDataTable(table, filter, pageSize, pageNumber, orderBy);
            });

            ThreadStart getCountThreadStart = new ThreadStart(() =>
            {
                rowNumber = this.GetNumberOfRows(filter);
            });

            // rowNumber is read right after this call, so it must have been written by the count
            // delegate before the call returns.
            RunOnTwoThreads(loadDataThreadStart, getCountThreadStart);

            totalRowsNumber = rowNumber;
        }

        /// <summary>
        /// Executes the insert.
        /// </summary>
        /// <param name="tableData">The table data.</param>
        /// <returns></returns>
        public object ExecuteInsert(IDictionary<string, object> tableData)
        {
            // Inserts one row from a column-to-value map and returns the identity value produced
            // by the insert.
            StringBuilder queryBuilder = new StringBuilder();
            StringBuilder fieldValues = new StringBuilder();
            // tableData must not be null; its Count sizes the parameter array before any other
            // check.
            SqlParameter[] prms = new SqlParameter[tableData.Count];
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int i = 0;
            object result = null;

            queryBuilder.AppendFormat("INSERT\tINTO [{0}].[{1}](", dataSource.SchemaName, dataSource.TableName);
            // The column list and the VALUES list are built side by side in two builders, so the
            // Nth bracketed column always pairs with @pN.
            foreach (string columnName in tableData.Keys)
            {
                queryBuilder.AppendFormat("[{0}], ", EscapeIdentifier(columnName));
                fieldValues.AppendFormat("@p{0}, ", i);
                DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                prms[i] = new SqlParameter();
                prms[i].ParameterName = "p" + i;
                prms[i].DbType = column.DbType;
                prms[i].Size = column.Size;
                // Values are passed through FixNull before binding, and the parameter takes the
                // type and size of the matching schema column.
                prms[i].Value = this.FixNull(tableData[columnName]);

                i++;
            }

            // Both builders lose their trailing comma and space, the last two characters.
            queryBuilder.Remove(queryBuilder.Length - 2, 2);
            fieldValues.Remove(fieldValues.Length - 2, 2);
            // SELECT SCOPE_IDENTITY() runs in the same batch, so ExecuteScalar returns the
            // identity created by this insert; for a table without an identity column it yields
            // NULL.
            queryBuilder.AppendFormat(")\nVALUES\t({0})\nSELECT SCOPE_IDENTITY()", fieldValues);

            try
            {
                // Unlike the select methods, command creation is inside the try, so its failures
                // are logged and may be ignored as well.
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
                command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
                if (prms.Length > 0)
                {
                    command.Parameters.AddRange(prms);
                }

                result = dataProvider.ExecuteScalar(command);

                // DBNull is turned into null so callers can test the result with an ordinary null
                // check.
                if (DBNull.Value.Equals(result))
                {
                    result = null;
                }

                // Inserted is raised with 1 only after the batch succeeds; it is not raised when
                // an exception occurs.
                OnInserted(1);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to insert data to the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            // SCOPE_IDENTITY returns numeric(38,0), so a non-null result arrives as a decimal
            // rather than an int.
            return result;
        }

        /// <summary>
        /// Executes the update.
        /// </summary>
        /// <param name="tableData">The table data.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public int ExecuteUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            // Updates columns from tableData on the rows matching filter and returns the number of
            // rows the provider reports as affected.
            StringBuilder queryBuilder = new StringBuilder();
            // tableData must not be null; its Count sizes the array before any check.
            SqlParameter[] prms = new SqlParameter[tableData.Count];
            SqlParameter[] filterPrms = null;
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int i = 0;
            int rowsAffected = 0;

            queryBuilder.AppendFormat("UPDATE\t[{0}].[{1}]\nSET\t", dataSource.SchemaName, dataSource.TableName);
            foreach (string columnName in tableData.Keys)
            {
                // SET entries are separated by a comma, newline and tab, which is why three
                // characters are removed after the loop.
                queryBuilder.AppendFormat("[{0}] = @p{1},\n\t", EscapeIdentifier(columnName), i);
                DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                prms[i] = new SqlParameter();
                prms[i].ParameterName = "p" + i;
                prms[i].DbType = column.DbType;
                prms[i].Size = column.Size;
                prms[i].Value = this.FixNull(tableData[columnName]);

                i++;
            }
            queryBuilder.Remove(queryBuilder.Length - 3, 3);

            // With a null or empty filter no WHERE clause is added, so the UPDATE applies to every
            // row in the table.
            if (filter != null && filter.Count > 0)
            {
                queryBuilder.Append("\nWHERE\t");
                filterPrms = new SqlParameter[filter.Count];

                // The counter restarts for the WHERE part; filter parameters use the k prefix, so
                // @k0 cannot clash with the SET parameter @p0.
                i = 0;
                foreach (string columnName in filter.Keys)
                {
                    queryBuilder.AppendFormat("[{0}] = @k{1} AND ", EscapeIdentifier(columnName), i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    filterPrms[i] = new SqlParameter();
                    filterPrms[i].ParameterName = "k" + i;
                    filterPrms[i].DbType = column.DbType;
                    filterPrms[i].Size = column.Size;
                    filterPrms[i].Value = this.FixNull(filter[columnName]);

                    i++;
                }
                // Strips the trailing AND with its spaces from the WHERE clause.
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }

            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
                command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
                // Both parameter sets are added to one command; their p and k prefixes keep every
                // name distinct.
                if (prms.Length > 0)
                {
                    command.Parameters.AddRange(prms);
                }
                if (filterPrms != null && filterPrms.Length > 0)
                {
                    command.Parameters.AddRange(filterPrms);
                }
                rowsAffected = dataProvider.ExecuteNonQuery(command);
                // Updated receives the affected-row count reported by the provider, which can be 0
                // when nothing matched.
                OnUpdated(rowsAffected);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to update the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            // Returns 0 when an error is ignored.
            return rowsAffected;
        }

        /// <summary>
        /// Executes the delete.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public int ExecuteDelete(IDictionary<string, object> filter)
        {
            // Deletes the rows matching filter and returns the affected-row count.
            StringBuilder queryBuilder = new StringBuilder();
            SqlParameter[] prms = null;
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int i = 0;
            int rowsAffected = 0;

            queryBuilder.AppendFormat("DELETE\nFROM\t[{0}].[{1}]\n", dataSource.SchemaName, dataSource.TableName);
            // With a null or empty filter the statement has no WHERE clause and removes every row
            // of the table.
            if (filter != null && filter.Count > 0)
            {
                prms = new SqlParameter[filter.Count];

                queryBuilder.Append("WHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    // Delete parameters use the k prefix, like the WHERE part of ExecuteUpdate.
                    queryBuilder.AppendFormat("[{0}] = @k{1} AND ", EscapeIdentifier(columnName), i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    prms[i] = new SqlParameter();
                    prms[i].ParameterName = "k" + i;
                    prms[i].DbType = column.DbType;
                    prms[i].Size = column.Size;
                    prms[i].Value = this.FixNull(filter[columnName]);

                    i++;
                }
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }

            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
                command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
                if (prms != null && prms.Length > 0)
                {
                    command.Parameters.AddRange(prms);
                }
                rowsAffected = dataProvider.ExecuteNonQuery(command);
                // Deleted is raised with the provider's count only after the statement succeeds.
                OnDeleted(rowsAffected);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to delete data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            // Returns 0 when an error is ignored.
            return rowsAffected;
        }

        /// <summary>
        /// Executes the insert or update.
        /// </summary>
        /// <param name="tableData">The table data.</param>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public object ExecuteInsertOrUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            // Sends one batch that inserts a row when nothing matches filter and otherwise updates
            // the matching rows, then returns any identity the insert produced.
            StringBuilder queryBuilder = new StringBuilder();
            StringBuilder insertColumns = new StringBuilder();
            StringBuilder insertParams = new StringBuilder();
            StringBuilder updateQuery = new StringBuilder();
            StringBuilder filterQuery = new StringBuilder();
            SqlParameter[] insertParamsArr = new SqlParameter[tableData.Count];
            // Both dictionaries must be non-null; their Count values are read here before any
            // check.
            SqlParameter[] filterParamsArr = new SqlParameter[filter.Count];
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int i = 0;
            object result = null;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // The batch has the shape IF NOT EXISTS (SELECT TOP 1 * ... WHERE filter) INSERT ...
            // ELSE UPDATE ... WHERE filter, so the choice between insert and update is made on the
            // server in one round trip.
            queryBuilder.Append("IF NOT EXISTS\n");
            queryBuilder.AppendFormat("(\n\tSELECT\tTOP 1 *\n\tFROM\t[{0}].[{1}] {2}\n\t", dataSource.SchemaName, dataSource.TableName, useNoLock);

            insertColumns.AppendFormat("INSERT\tINTO [{0}].[{1}](", dataSource.SchemaName, dataSource.TableName);
            // The UPDATE text is built separately and joined to the ELSE branch once all
            // parameters are numbered.
            updateQuery.AppendFormat("UPDATE\t[{0}].[{1}]\n\tSET\t", dataSource.SchemaName, dataSource.TableName);

            if (filter.Keys.Count > 0)
            {
                queryBuilder.AppendFormat("WHERE\t");
                filterQuery.Append("WHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    // The same filter text with the same @pN names is written twice, into the
                    // existence check and into the WHERE clause of the UPDATE, so one parameter
                    // serves both.
                    queryBuilder.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    filterQuery.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    // Filter columns are also added to the INSERT, so a new row carries the key
                    // values it was looked up by.
                    insertColumns.AppendFormat("[{0}], ", EscapeIdentifier(columnName));
                    insertParams.AppendFormat("@p{0}, ", i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    object columnValue = this.FixNull(filter[columnName]);
                    filterParamsArr[i] = new SqlParameter();
                    filterParamsArr[i].ParameterName = "p" + i;
                    filterParamsArr[i].DbType = column.DbType;
                    filterParamsArr[i].Size = column.Size;
                    filterParamsArr[i].Value = columnValue;
                    i++;
                }
            }

            // Strips the trailing AND written by the filter loop from the existence check and from
            // the UPDATE's WHERE text.
            queryBuilder.Remove(queryBuilder.Length - 5, 5);
            filterQuery.Remove(filterQuery.Length - 5, 5);

            // i continues from the filter count, so data parameters are numbered after the filter
            // ones; with two filter keys and three data keys, the data uses @p2 to @p4.
            foreach (string columnName in tableData.Keys)
            {
                insertColumns.AppendFormat("[{0}], ", EscapeIdentifier(columnName));
                insertParams.AppendFormat("@p{0}, ", i);
                // The same @pN serves both the INSERT value list and the SET clause, so each data
                // value is bound once.
                updateQuery.AppendFormat("[{0}] = @p{1},\n\t\t", EscapeIdentifier(columnName), i);
                DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                object columnValue = this.FixNull(tableData[columnName]);
                // Subtracting the filter count maps those numbers back to indices starting at 0 in
                // insertParamsArr; in the example above @p2 goes to index 0.
                insertParamsArr[i - filterParamsArr.Length] = new SqlParameter();
                insertParamsArr[i - filterParamsArr.Length].ParameterName = "p" + i;
                insertParamsArr[i - filterParamsArr.Length].DbType = column.DbType;
                insertParamsArr[i - filterParamsArr.Length].Size = column.Size;
                insertParamsArr[i - filterParamsArr.Length].Value = columnValue;

                i++;
            }

            insertColumns.Remove(insertColumns.Length - 2, 2);
            insertParams.Remove(insertParams.Length - 2, 2);
            // Update entries end with a comma, newline and two tabs, four characters in all.
            updateQuery.Remove(updateQuery.Length - 4, 4);

            // The closing parenthesis ends the EXISTS subquery; the INSERT column list and VALUES
            // follow, then ELSE and the UPDATE with its WHERE clause.
            queryBuilder.AppendFormat("\n)\n\t{0})\n\tVALUES\t({1})\nELSE\n\t", insertColumns, insertParams);
            queryBuilder.AppendFormat("{0}\n\t", updateQuery);
            queryBuilder.AppendFormat("{0}\n", filterQuery);
            // After the UPDATE branch no identity has been created in this scope, so
            // SCOPE_IDENTITY gives NULL and the method returns null; after the INSERT it returns
            // the new identity if the table has one.
            queryBuilder.Append("SELECT SCOPE_IDENTITY()");

            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
                command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
                // Filter parameters are added before data parameters; all names are distinct, so
                // SqlClient binds each one by name.
                if (filterParamsArr.Length > 0)
                {
                    command.Parameters.AddRange(filterParamsArr);
                }
                if (insertParamsArr.Length > 0)
                {
                    command.Parameters.AddRange(insertParamsArr);
                }

                result = dataProvider.ExecuteScalar(command);

                if (DBNull.Value.Equals(result))
                {
                    result = null;
                }

                // Updated is raised with 1 whichever branch ran and however many rows the UPDATE
                // touched.
                OnUpdated(1);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to insert data to the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public object Execute(DbDataSourceExecutionFilter filter)
        {
            // Passes a null orderBy, so the select is returned without an ORDER BY clause.
            return this.Execute(filter, null);
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns></returns>
        public object Execute(DbDataSourceExecutionFilter filter, string orderBy)
        {
            // Unpaged select driven by a DbDataSourceExecutionFilter, whose items can use any
            // supported comparison operator.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            List<SqlParameter> prms = new List<SqlParameter>();
            int i = 0;
            object result = null;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // Selects [schema].[table].* rather than *, which limits the columns to this table and
            // matches the column qualification that AddFilterToQuery writes.
            queryBuilder.AppendFormat("SELECT\t[{0}].[{1}].*\nFROM\t[{0}].[{1}] {2}\n", dataSource.SchemaName, dataSource.TableName, useNoLock);
            // i starts at 0 and is advanced by AddFilterToQuery for every parameter it creates;
            // the empty prefix works because the FROM line ends with a newline.
            this.AddFilterToQuery(dataSource, filter, queryBuilder, prms, ref i, string.Empty);

            if (!string.IsNullOrEmpty(orderBy))
            {
                // orderBy is appended as raw SQL text after the WHERE clause.
                queryBuilder.AppendFormat("\nORDER\tBY {0}", orderBy);
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            // A filter of only IS NULL or IS NOT NULL items produces no parameters, hence the
            // Count check.
            if (prms.Count > 0)
            {
                command.Parameters.AddRange(prms.ToArray());
            }

            try
            {
                switch (dataSource.ReturnType)
                {
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(command);
                        break;
                    case DbReturnType.DataReader:
                        result = dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                        break;
                    default:
                        throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for SqlTableDataSourceExecutor.");
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        /// <returns></returns>
        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            // Passes a null orderBy to the overload that also reports the total.
            return this.Execute(filter, pageSize, pageNumber, null, out totalRowsNumber);
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns></returns>
        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber)
        {
            // Passes a null orderBy, which the paged overload replaces with the constant @orderBy
            // sort key.
            return this.Execute(filter, pageSize, pageNumber, null);
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns></returns>
        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy)
        {
            // Paged select driven by a filter object; the paging parameters are appended to the
            // same list after the filter parameters.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            List<SqlParameter> prms = new List<SqlParameter>();
            SqlParameter prm = null;
            int i = 0;
            object result = null;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // A missing orderBy is replaced by the @orderBy parameter bound to 1, so row numbers
            // follow no particular column.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "@orderBy";
            }

            queryBuilder.Append("WITH TempTable AS\n(\n\t");
            // The outer SELECT * returns the Row column plus this table's columns.
            queryBuilder.AppendFormat("SELECT\tTOP (@pageSize * @pageNumber) ROW_NUMBER() OVER (ORDER BY {0}) AS Row, [{1}].[{2}].*\n\t", orderBy, dataSource.SchemaName, dataSource.TableName);
            queryBuilder.AppendFormat("FROM\t[{0}].[{1}] {2}\n\t", dataSource.SchemaName, dataSource.TableName, useNoLock);
            // The prefix puts WHERE on its own indented line inside the CTE; filter parameters
            // take names p0 upward, leaving the word-named paging parameters free.
            this.AddFilterToQuery(dataSource, filter, queryBuilder, prms, ref i, "\n\t");

            // Keeps rows (pageNumber - 1) * pageSize + 1 to pageNumber * pageSize; pageSize 10 and
            // pageNumber 2 give rows 11 to 20.
            queryBuilder.Append("\n)\nSELECT\t*\nFROM\tTempTable\nWHERE\tRow BETWEEN (@pageNumber - 1) * @pageSize + 1 AND @pageNumber * @pageSize");

            prm = new SqlParameter("@pageSize", DbType.Int32);
            prm.Value = pageSize;
            prms.Add(prm);

            prm = new SqlParameter("@pageNumber", DbType.Int32);
            prm.Value = pageNumber;
            prms.Add(prm);

            // Added even when orderBy was supplied, in which case the SQL text does not refer to
            // it.
            prm = new SqlParameter("@orderBy", DbType.Int32);
            prm.Value = 1;
            prms.Add(prm);

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            // The list always holds at least the three paging parameters, so it is added without a
            // Count check.
            command.Parameters.AddRange(prms.ToArray());

            try
            {
                switch (dataSource.ReturnType)
                {
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(command);
                        break;
                    case DbReturnType.DataReader:
                        result = dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                        break;
                    default:
                        throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for SqlTableDataSourceExecutor.");
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Executes the specified filter.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        /// <returns></returns>
        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            // Runs the page query and the count of all matching rows on two delegates and returns
            // both through captured locals.
            int rowNumber = 0;
            object result = null;

            ThreadStart loadDataThreadStart = new ThreadStart(() =>
            {
                result = this.Execute(filter, pageSize, pageNumber, orderBy);
            });

            ThreadStart getCountThreadStart = new ThreadStart(() =>
                {
                    rowNumber = this.GetNumberOfRows(filter);
                });

            // result and rowNumber are read right after this call, so RunOnTwoThreads must have
            // completed both delegates by then.
            RunOnTwoThreads(loadDataThreadStart, getCountThreadStart);

            totalRowsNumber = rowNumber;
            return result;
        }

        /// <summary>
        /// Executes with relations.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <returns></returns>
        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter)
        {
            // Passes a null orderBy, so the joined select has no ORDER BY clause.
            return this.ExecuteWithRelations(filter, null);
        }

        /// <summary>
        /// Executes with relations.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns></returns>
        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, string orderBy)
        {
            // Select that joins every relation defined on the data source and filters through
            // per-relation sub-filters.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            List<SqlParameter> prms = new List<SqlParameter>();
            int i = 0;
            object result = null;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // Only the main table's columns are selected; the joined tables contribute to
            // filtering but not to the result columns.
            queryBuilder.AppendFormat("SELECT\t[{0}].[{1}].*\nFROM\t[{0}].[{1}] {2}\n", dataSource.SchemaName, dataSource.TableName, useNoLock);
            // Joins are written right after FROM with an empty suffix; each joined table is
            // aliased by its relation Name.
            this.AddRelationsToQuery(dataSource, queryBuilder, string.Empty);

            // The relation filter overload qualifies columns by relation alias, so a filter key
            // must match an alias used in the joins.
            this.AddFilterToQuery(dataSource, filter, queryBuilder, prms, ref i, string.Empty);

            if (!string.IsNullOrEmpty(orderBy))
            {
                queryBuilder.AppendFormat("\nORDER\tBY {0}", orderBy);
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            if (prms.Count > 0)
            {
                command.Parameters.AddRange(prms.ToArray());
            }

            try
            {
                switch (dataSource.ReturnType)
                {
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(command);
                        break;
                    case DbReturnType.DataReader:
                        result = dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                        break;
                    default:
                        throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for SqlTableDataSourceExecutor.");
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Executes with relations.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        /// <returns></returns>
        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            // Passes a null orderBy to the paged overload that also reports the total.
            return this.ExecuteWithRelations(filter, pageSize, pageNumber, null, out totalRowsNumber);
        }

        /// <summary>
        /// Executes with relations.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <returns></returns>
        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber)
        {
            // Passes a null orderBy, which the paged overload replaces with the constant @orderBy
            // sort key.
            return this.ExecuteWithRelations(filter, pageSize, pageNumber, null);
        }

        /// <summary>
        /// Executes with relations.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        /// <returns></returns>
        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy)
        {
            // Paged form of ExecuteWithRelations: the joins and the filter sit inside the CTE and
            // the outer query keeps one page.
            StringBuilder queryBuilder = new StringBuilder();
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            List<SqlParameter> prms = new List<SqlParameter>();
            SqlParameter prm = null;
            int i = 0;
            object result = null;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            // A missing orderBy becomes the @orderBy parameter bound to 1, so row numbers follow
            // no particular column.
            if (string.IsNullOrEmpty(orderBy))
            {
                orderBy = "@orderBy";
            }

            queryBuilder.Append("WITH TempTable AS\n(\n\t");
            // Row is numbered over the joined rows, so a base row that matches several related
            // rows takes several row numbers.
            queryBuilder.AppendFormat("SELECT\tTOP (@pageSize * @pageNumber) ROW_NUMBER() OVER (ORDER BY {0}) AS Row, [{1}].[{2}].*\n\t", orderBy, dataSource.SchemaName, dataSource.TableName);
            queryBuilder.AppendFormat("FROM\t[{0}].[{1}] {2}\n\t", dataSource.SchemaName, dataSource.TableName, useNoLock);
            // The tab suffix adds one extra level of indentation to the join text inside the CTE.
            this.AddRelationsToQuery(dataSource, queryBuilder, "\t");

            // The WHERE clause is placed after the joins; its parameters take names p0 upward,
            // ahead of the paging parameters.
            this.AddFilterToQuery(dataSource, filter, queryBuilder, prms, ref i, "\n\t");

            queryBuilder.Append("\n)\nSELECT\t*\nFROM\tTempTable\nWHERE\tRow BETWEEN (@pageNumber - 1) * @pageSize + 1 AND @pageNumber * @pageSize");

            prm = new SqlParameter("@pageSize", DbType.Int32);
            prm.Value = pageSize;
            prms.Add(prm);

            prm = new SqlParameter("@pageNumber", DbType.Int32);
            prm.Value = pageNumber;
            prms.Add(prm);

            prm = new SqlParameter("@orderBy", DbType.Int32);
            prm.Value = 1;
            // The paging parameters are appended after all filter parameters, so their names never
            // collide with the numbered ones.
            prms.Add(prm);

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
            command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
            command.Parameters.AddRange(prms.ToArray());

            try
            {
                switch (dataSource.ReturnType)
                {
                    case DbReturnType.DataSet:
                        result = dataProvider.ExecuteDataSet(command);
                        break;
                    case DbReturnType.DataReader:
                        result = dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                        break;
                    default:
                        throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for SqlTableDataSourceExecutor.");
                }
            }
            catch (Exception ex)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table [{0}].[{1}].", dataSource.SchemaName, dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return result;
        }

        /// <summary>
        /// Executes with relations.
        /// </summary>
        /// <param name="filter">The filter.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="pageNumber">The page number.</param>
        /// <param name="orderBy">The order by.</param>
        /// <param name="totalRowsNumber">The total rows number.</param>
        /// <returns></returns>
        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            // Pairs the paged joined select with GetNumberOfRows for the relation filter, which
            // builds the same joins, so the total counts the same joined rows that are paged.
            int rowNumber = 0;
            object result = null;

            ThreadStart loadDataThreadStart = new ThreadStart(() =>
            {
                result = this.ExecuteWithRelations(filter, pageSize, pageNumber, orderBy);
            });

            ThreadStart getCountThreadStart = new ThreadStart(() =>
            {
                rowNumber = this.GetNumberOfRows(filter);
            });

            // The captured locals are read right after this call, so both delegates must have
            // completed before it returns.
            RunOnTwoThreads(loadDataThreadStart, getCountThreadStart);

            totalRowsNumber = rowNumber;
            return result;
        }

        /// <summary>
        /// Occurs when [inserted].
        /// </summary>
        public event DbTableDataSourceStatusEventHandler Inserted;

        /// <summary>
        /// Occurs when [deleted].
        /// </summary>
        public event DbTableDataSourceStatusEventHandler Deleted;

        /// <summary>
        /// Occurs when [updated].
        /// </summary>
        public event DbTableDataSourceStatusEventHandler Updated;

        /// <summary>
        /// Called when [inserted].
        /// </summary>
        /// <param name="rowsEffected">The rows effected.</param>
        protected virtual void OnInserted(int rowsEffected)
        {
            // Raised synchronously on the thread that performed the write; nothing happens when no
            // handler is attached.
            if (this.Inserted != null)
            {
                this.Inserted(this, new DbTableDataSourceStatusEventArgs(rowsEffected));
            }
        }

        /// <summary>
        /// Called when [deleted].
        /// </summary>
        /// <param name="rowsEffected">The rows effected.</param>
        protected virtual void OnDeleted(int rowsEffected)
        {
            // Raised after ExecuteDelete succeeds, with the affected-row count passed as given.
            if (this.Deleted != null)
            {
                this.Deleted(this, new DbTableDataSourceStatusEventArgs(rowsEffected));
            }
        }

        /// <summary>
        /// Called when [updated].
        /// </summary>
        /// <param name="rowsEffected">The rows effected.</param>
        protected virtual void OnUpdated(int rowsEffected)
        {
            // Raised by ExecuteUpdate with its affected-row count, and by the upsert and
            // insert-if-missing methods always with 1.
            if (this.Updated != null)
            {
                this.Updated(this, new DbTableDataSourceStatusEventArgs(rowsEffected));
            }
        }

        /// <summary>
        /// Gets the join string associated with the provided relation type.
        /// </summary>
        /// <param name="dataSourceRelationType">Type of the data source relation.</param>
        /// <returns></returns>
        protected string GetJoinString(DbDataSourceRelationType dataSourceRelationType)
        {
            // Maps the relation type to its SQL join keyword; any other value throws
            // NotSupportedException while the query is being built.
            switch (dataSourceRelationType)
            {
                case DbDataSourceRelationType.InnerJoin:
                    return "INNER JOIN";
                case DbDataSourceRelationType.LeftJoin:
                    return "LEFT JOIN";
                case DbDataSourceRelationType.RightJoin:
                    return "RIGHT JOIN";
                case DbDataSourceRelationType.FullJoin:
                    return "FULL JOIN";
                case DbDataSourceRelationType.CrossJoin:
                    return "CROSS JOIN";
                default:
                    throw new NotSupportedException("The specified data source relation type is not supported.");
            }
        }

        /// <summary>
        /// Gets the comparison operator string associated with the provided comparison operator.
        /// </summary>
        /// <param name="comparisonOperator">The comparison operator.</param>
        /// <returns></returns>
        protected string GetComparisonOperator(DbComparisonOperator comparisonOperator)
        {
            // Maps a comparison operator to its SQL text; any other value throws
            // NotSupportedException.
            switch (comparisonOperator)
            {
                case DbComparisonOperator.Equals:
                    return "=";
                case DbComparisonOperator.Greater:
                    return ">";
                case DbComparisonOperator.Less:
                    return "<";
                case DbComparisonOperator.GreaterOrEqual:
                    return ">=";
                case DbComparisonOperator.LessOrEqual:
                    return "<=";
                case DbComparisonOperator.NotEqual:
                    return "<>";
                // !> and !< are the T-SQL forms of not greater than and not less than.
                case DbComparisonOperator.NotGreater:
                    return "!>";
                case DbComparisonOperator.NotLess:
                    return "!<";
                // LIKE is bound to a parameter like the other operators, so wildcard characters
                // must be part of the value the caller supplies.
                case DbComparisonOperator.Like:
                    return "LIKE";
                // IS NULL and IS NOT NULL take no operand; AddFilterToQuery writes them without
                // creating a parameter.
                case DbComparisonOperator.IsNull:
                    return "IS NULL";
                case DbComparisonOperator.IsNotNull:
                    return "IS NOT NULL";
                default:
                    throw new NotSupportedException("The specified comparison operator is not supported.");
            }
        }

        /// <summary>
        /// Adds the relations to query.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="queryBuilder">The query builder.</param>
        /// <param name="suffix">The suffix.</param>
        protected void AddRelationsToQuery(DbTableDataSourceDefinition dataSource, StringBuilder queryBuilder, string suffix)
        {
            // Appends one join per relation of dataSource, each carrying its own NOLOCK hint when
            // UseNoLock is set.
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            foreach (DbDataSourceRelation relation in dataSource.Relations)
            {
                // Each destination is resolved and cast to DbTableDataSourceDefinition, so every
                // relation must point at a table data source.
                DbTableDataSourceDefinition destinationDataSource = (DbTableDataSourceDefinition)relation.DestinationData.ResolveDataSource();
                // The joined table is aliased by relation.Name, and the ON clause and relation
                // filters refer to that alias rather than to the destination table name.
                queryBuilder.AppendFormat("\t\t{0}\n\t\t{4}[{1}].[{2}] AS [{3}] {5}\n\t\t{4}", this.GetJoinString(relation.DataSourceRelationType), destinationDataSource.SchemaName, destinationDataSource.TableName, relation.Name, suffix, useNoLock);
                // Matches the main table's SourceFieldName to the alias's DestinationFieldName;
                // relation and field names are written into brackets as given, without
                // EscapeIdentifier.
                queryBuilder.AppendFormat("ON [{0}].[{1}].[{2}] = [{3}].[{4}]\n\t\t{5}", dataSource.SchemaName, dataSource.TableName, relation.SourceFieldName, relation.Name, relation.DestinationFieldName, suffix);
            }

            // Removes two characters of the indentation left after the last relation; skipped when
            // there are no relations, so text written before the joins is never cut.
            if (dataSource.Relations.Count > 0)
            {
                queryBuilder.Remove(queryBuilder.Length - 2, 2);
            }
        }

        /// <summary>
        /// Adds the filter to query.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="queryBuilder">The query builder.</param>
        /// <param name="prms">The PRMS.</param>
        /// <param name="i">The i.</param>
        /// <param name="prefix">The prefix.</param>
        protected void AddFilterToQuery(DbTableDataSourceDefinition dataSource, DbDataSourceExecutionFilter filter, StringBuilder queryBuilder, List<SqlParameter> prms, ref int i, string prefix)
        {
            // A null or empty filter appends nothing and leaves both i and prms unchanged.
            if (filter != null && filter.Count > 0)
            {
                // The prefix supplies any line break or indentation needed before WHERE, since
                // callers end their FROM text differently.
                queryBuilder.AppendFormat("{0}WHERE\t", prefix);
                foreach (DbDataSourceExecutionFilterItem item in filter)
                {
                    // Uses the same bracket doubling as EscapeIdentifier.
                    string quotedColumnName = item.ColumnName == null ? null : item.ColumnName.Replace("]", "]]");
                    // Only operators that compare against a value get a parameter; IS NULL and IS
                    // NOT NULL are written bare.
                    if (item.ComparisonOperator != DbComparisonOperator.IsNull && item.ComparisonOperator != DbComparisonOperator.IsNotNull)
                    {
                        // Columns are qualified with schema and table so they stay unambiguous
                        // when joins are present; a Greater item on Total with i 0 gives
                        // [dbo].[Orders].[Total] > @p0 AND.
                        queryBuilder.AppendFormat("[{0}].[{1}].[{2}] {3} @p{4} AND ", dataSource.SchemaName, dataSource.TableName, quotedColumnName, this.GetComparisonOperator(item.ComparisonOperator), i);
                        // The schema lookup uses the raw column name, so each item's column must
                        // exist in this table's schema.
                        DbTableColumn column = dataSource.TableSchema.Columns[item.ColumnName];
                        object columnValue = this.FixNull(item.ColumnValue);
                        SqlParameter prm = new SqlParameter();
                        prm.ParameterName = "p" + i;
                        prm.DbType = column.DbType;
                        prm.Size = column.Size;
                        prm.Value = columnValue;

                        prms.Add(prm);

                        // i advances only when a parameter is created, so IS NULL items use no
                        // number and the names stay contiguous for the caller's later parameters.
                        i++;
                    }
                    else
                    {
                        // A column with IS NOT NULL is written as [schema].[table].[column] IS NOT
                        // NULL AND.
                        queryBuilder.AppendFormat("[{0}].[{1}].[{2}] {3} AND ", dataSource.SchemaName, dataSource.TableName, quotedColumnName, this.GetComparisonOperator(item.ComparisonOperator));
                    }
                }
                // Strips the trailing AND with its spaces.
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }
        }

        /// <summary>
        /// Adds the filter to query.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="queryBuilder">The query builder.</param>
        /// <param name="prms">The PRMS.</param>
        /// <param name="i">The i.</param>
        /// <param name="prefix">The prefix.</param>
        protected void AddFilterToQuery(DbTableDataSourceDefinition dataSource, DbDataSourceRelationExecutionFilter filter, StringBuilder queryBuilder, List<SqlParameter> prms, ref int i, string prefix)
        {
            // Same as the overload above, but each key names a relation alias and maps to a
            // sub-filter whose columns belong to that relation's table.
            if (filter != null && filter.Count > 0)
            {
                queryBuilder.AppendFormat("{0}WHERE\t", prefix);
                // All terms from all sub-filters are joined with AND into one WHERE clause.
                foreach (string relationName in filter.Keys)
                {
                    DbDataSourceExecutionFilter subfilter = filter[relationName];
                    // Matched by exact Name; if names repeat, FirstOrDefault takes the first.
                    DbDataSourceRelation relation = dataSource.Relations.FirstOrDefault(rel => rel.Name == relationName);
                    DbTableDataSourceDefinition destinationDataSource = null;
                    if (relation != null)
                    {
                        destinationDataSource = (DbTableDataSourceDefinition)relation.DestinationData.ResolveDataSource();
                    }
                    else
                    {
                        // A key that matches no relation takes its column types from the main
                        // table, while the SQL still qualifies the column with the key itself.
                        destinationDataSource = dataSource;
                    }
                    // The key is bracket-escaped because it becomes the qualifier in front of each
                    // column.
                    string quotedRelationName = relationName == null ? null : relationName.Replace("]", "]]");
                    foreach (DbDataSourceExecutionFilterItem item in subfilter)
                    {
                        string quotedColumnName = item.ColumnName == null ? null : item.ColumnName.Replace("]", "]]");
                        if (item.ComparisonOperator != DbComparisonOperator.IsNull && item.ComparisonOperator != DbComparisonOperator.IsNotNull)
                        {
                            // A key Customer with an Equals item on City and i 2 gives
                            // [Customer].[City] = @p2 AND.
                            queryBuilder.AppendFormat("[{0}].[{1}] {2} @p{3} AND ", quotedRelationName, quotedColumnName, this.GetComparisonOperator(item.ComparisonOperator), i);
                            // Type and size come from the resolved destination schema, so the
                            // column must exist in that table.
                            DbTableColumn column = destinationDataSource.TableSchema.Columns[item.ColumnName];
                            object columnValue = this.FixNull(item.ColumnValue);
                            SqlParameter prm = new SqlParameter();
                            prm.ParameterName = "p" + i;
                            prm.DbType = column.DbType;
                            prm.Size = column.Size;
                            prm.Value = columnValue;

                            prms.Add(prm);

                            // i advances only for items that created a parameter, keeping names
                            // unique across every sub-filter.
                            i++;
                        }
                        else
                        {
                            // Null tests are written as [alias].[column] IS NULL AND, with no
                            // parameter.
                            queryBuilder.AppendFormat("[{0}].[{1}] {2} AND ", quotedRelationName, quotedColumnName, this.GetComparisonOperator(item.ComparisonOperator));
                        }
                    }
                }
                // Strips the trailing AND with its spaces from the last term.
                queryBuilder.Remove(queryBuilder.Length - 5, 5);
            }
        }

        #endregion

        #region IDbTableDataSourceExecutorEx Members

        /// <summary>
        /// Explicit interface member, reachable only through an IDbTableDataSourceExecutorEx
        /// reference; it sends IF NOT EXISTS (SELECT TOP 1 ... WHERE filter) INSERT ... with no
        /// ELSE branch, so an existing matching row is left unchanged.
        /// </summary>
        int IDbTableDataSourceExecutorEx.ExecuteInsertIfNotExists(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            StringBuilder queryBuilder = new StringBuilder();
            StringBuilder insertColumns = new StringBuilder();
            StringBuilder insertParams = new StringBuilder();
            SqlParameter[] insertParamsArr = new SqlParameter[tableData.Count];
            // Both dictionaries must be non-null; their Count values are read here before any
            // check.
            SqlParameter[] filterParamsArr = new SqlParameter[filter.Count];
            DbTableDataSourceDefinition dataSource = (DbTableDataSourceDefinition)this.dbDataSourceDefinition;
            int i = 0;
            int rowsAffected = 0;
            string useNoLock = string.Empty;

            if (this.UseNoLock)
            {
                useNoLock = "WITH(NOLOCK)";
            }

            queryBuilder.Append("IF NOT EXISTS\n");
            // The existence check uses the NOLOCK hint when UseNoLock is set.
            queryBuilder.AppendFormat("(\n\tSELECT\tTOP 1 *\n\tFROM\t[{0}].[{1}] {2}\n\t", dataSource.SchemaName, dataSource.TableName, useNoLock);

            insertColumns.AppendFormat("INSERT\tINTO [{0}].[{1}](", dataSource.SchemaName, dataSource.TableName);

            if (filter.Keys.Count > 0)
            {
                queryBuilder.AppendFormat("WHERE\t");
                foreach (string columnName in filter.Keys)
                {
                    // Filter values are bound as @p0 upward and used both in the existence check
                    // and as inserted values.
                    queryBuilder.AppendFormat("[{0}] = @p{1} AND ", EscapeIdentifier(columnName), i);
                    // Filter columns are written into the INSERT column list too, so a new row
                    // carries the key values that were searched for.
                    insertColumns.AppendFormat("[{0}], ", EscapeIdentifier(columnName));
                    insertParams.AppendFormat("@p{0}, ", i);
                    DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                    object columnValue = this.FixNull(filter[columnName]);
                    filterParamsArr[i] = new SqlParameter();
                    filterParamsArr[i].ParameterName = "p" + i;
                    filterParamsArr[i].DbType = column.DbType;
                    filterParamsArr[i].Size = column.Size;
                    filterParamsArr[i].Value = columnValue;
                    i++;
                }
            }

            // Strips the trailing AND written by the filter loop from the existence check.
            queryBuilder.Remove(queryBuilder.Length - 5, 5);

            // Data parameters continue the numbering after the filter ones; with one filter key
            // and two data keys they are @p1 and @p2.
            foreach (string columnName in tableData.Keys)
            {
                insertColumns.AppendFormat("[{0}], ", EscapeIdentifier(columnName));
                insertParams.AppendFormat("@p{0}, ", i);
                DbTableColumn column = dataSource.TableSchema.Columns[columnName];
                object columnValue = this.FixNull(tableData[columnName]);
                // Subtracting the filter count maps those numbers to indices starting at 0 in
                // insertParamsArr.
                insertParamsArr[i - filterParamsArr.Length] = new SqlParameter();
                insertParamsArr[i - filterParamsArr.Length].ParameterName = "p" + i;
                insertParamsArr[i - filterParamsArr.Length].DbType = column.DbType;
                insertParamsArr[i - filterParamsArr.Length].Size = column.Size;
                insertParamsArr[i - filterParamsArr.Length].Value = columnValue;

                i++;
            }

            insertColumns.Remove(insertColumns.Length - 2, 2);
            insertParams.Remove(insertParams.Length - 2, 2);

            // Closes the EXISTS subquery and appends the INSERT; without an ELSE, nothing runs
            // when a matching row exists.
            queryBuilder.AppendFormat("\n)\n\t{0})\n\tVALUES\t({1})\n", insertColumns, insertParams);

            try
            {
                DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, queryBuilder.ToString());
                command.CommandTimeout = dbDataSourceDefinition.CommandTimeout;
                if (filterParamsArr.Length > 0)
                {
                    command.Parameters.AddRange(filterParamsArr);
                }
                if (insertParamsArr.Length > 0)
                {
                    command.Parameters.AddRange(insertParamsArr);
                }

                // Returns the count reported by ExecuteNonQuery for the batch; it stays 0 when an
                // error is ignored.
                rowsAffected = dataProvider.ExecuteNonQuery(command);

                // Raises Updated with 1 whether or not the insert took place.
                OnUpdated(1);
            }
            catch (Exception ex)
            {
                // Unlike the other methods, this log message names only the table, not the schema.
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to insert data to or update the table {0}.", dataSource.TableName), ex);
                if (!dataSource.IgnoreDataSourceErrors)
                {
                    throw ex;
                }
            }
            return rowsAffected;
        }

        #endregion
    }
}
