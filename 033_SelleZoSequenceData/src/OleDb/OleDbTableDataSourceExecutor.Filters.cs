/*
 * Turns a filter into SQL text for the definition's table and runs it through the data provider,
 * either whole or one page at a time. Each public overload converts its filter to a list of
 * Condition and builds a command with CreateSelect, or with Count for the total. It then hands
 * that command to Run, which returns a DataSet or a reader as the definition's ReturnType asks.
 * CreateCommand appends joins for the definition's relations, a WHERE clause whose ? markers match
 * the parameter list in order, and an ORDER BY. Failures are logged and rethrown unless the
 * definition ignores data source errors; in that case the result is null, or 0 for counts.
 */
namespace SelleZo.Sequence.Data.OleDb
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.OleDb;
    using System.Linq;
    using System.Text;

    using SelleZo.Sequence.Diagnostics;

    /// <summary>
    /// The paged selects and the selects by comparison filter, with or without the definition's
    /// relations. OLE DB has no standard paging, so a page is cut out of the result as it is read.
    /// Parameters are positional (?), added in the order their markers appear.
    /// </summary>
    public partial class OleDbTableDataSourceExecutor
    {
        /// <summary>
        /// A pageSize of 0 or less returns the whole result.
        /// </summary>
        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy)
        {
            return Run(CreateSelect(ToFilter(filter), false, orderBy), pageSize, pageNumber);
        }

        public void LoadDataTable(DataTable table, IDictionary<string, object> filter)
        {
            // A page size of 0 fills the table with the whole result.
            Load(table, CreateSelect(ToFilter(filter), false, null), 0, 0);
        }

        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy)
        {
            Load(table, CreateSelect(ToFilter(filter), false, orderBy), pageSize, pageNumber);
        }

        public object Execute(DbDataSourceExecutionFilter filter)
        {
            return Execute(filter, null);
        }

        public object Execute(DbDataSourceExecutionFilter filter, string orderBy)
        {
            return Run(CreateSelect(ToFilter(filter), false, orderBy), 0, 0);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber)
        {
            return Execute(filter, pageSize, pageNumber, (string)null);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy)
        {
            return Run(CreateSelect(ToFilter(filter), false, orderBy), pageSize, pageNumber);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            return Execute(filter, pageSize, pageNumber, null, out totalRowsNumber);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            var conditions = ToFilter(filter);
            // The total is a separate COUNT(*) query over the same conditions, run before the page
            // is read. When errors are ignored and the count fails, the total is 0 while the page
            // may still load.
            totalRowsNumber = Count(conditions, false);
            return Run(CreateSelect(conditions, false, orderBy), pageSize, pageNumber);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter)
        {
            return ExecuteWithRelations(filter, null);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, string orderBy)
        {
            return Run(CreateSelect(ToFilter(filter), true, orderBy), 0, 0);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber)
        {
            return ExecuteWithRelations(filter, pageSize, pageNumber, (string)null);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy)
        {
            return Run(CreateSelect(ToFilter(filter), true, orderBy), pageSize, pageNumber);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            return ExecuteWithRelations(filter, pageSize, pageNumber, null, out totalRowsNumber);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            var conditions = ToFilter(filter);
            // With relations the count includes the joins, so every joined row adds to the total.
            totalRowsNumber = Count(conditions, true);
            return Run(CreateSelect(conditions, true, orderBy), pageSize, pageNumber);
        }

        #region Query building

        /// <summary>
        /// One comparison of the WHERE clause: the (qualified) column, its table's column schema
        /// and the filter item.
        /// </summary>
        private sealed class Condition
        {
            internal string Column;
            internal DbTableColumn Schema;
            internal DbComparisonOperator Operator;
            internal object Value;
        }

        private DbTableDataSourceDefinition Definition
        {
            // The cast throws InvalidCastException when the executor holds another kind of
            // definition.
            get { return (DbTableDataSourceDefinition)this.dbDataSourceDefinition; }
        }

        private List<Condition> ToFilter(IDictionary<string, object> filter)
        {
            var conditions = new List<Condition>();
            // Dictionary filters are always equality tests on unqualified, bracketed column names.
            // For example, { Id: 5 } gives [Id] = ?.
            if (filter != null)
                foreach (var item in filter)
                    conditions.Add(new Condition { Column = "[" + item.Key + "]", Schema = Definition.TableSchema.Columns[item.Key], Operator = DbComparisonOperator.Equals, Value = item.Value });
            return conditions;
        }

        private List<Condition> ToFilter(DbDataSourceExecutionFilter filter)
        {
            var conditions = new List<Condition>();
            // Each column is qualified with the table name as the definition writes it, for
            // example Orders.[Total].
            if (filter != null)
                foreach (DbDataSourceExecutionFilterItem item in filter)
                    conditions.Add(new Condition { Column = Definition.TableName + ".[" + item.ColumnName + "]", Schema = Definition.TableSchema.Columns[item.ColumnName], Operator = item.ComparisonOperator, Value = item.ColumnValue });
            return conditions;
        }

        /// <summary>
        /// A relation's items compare columns of the related table (by the relation's alias); a
        /// name that is no relation of the definition stands for the table itself.
        /// </summary>
        private List<Condition> ToFilter(DbDataSourceRelationExecutionFilter filter)
        {
            var conditions = new List<Condition>();
            if (filter != null)
            {
                foreach (var entry in filter)
                {
                    // A key that matches no relation falls back to the definition's own table for
                    // the schema lookup. The key is still written as the bracketed qualifier, so
                    // it must match how that table is named in the query.
                    DbDataSourceRelation relation = Definition.Relations.FirstOrDefault(r => r.Name == entry.Key);
                    var table = relation != null ? (DbTableDataSourceDefinition)relation.DestinationData.ResolveDataSource() : Definition;
                    foreach (DbDataSourceExecutionFilterItem item in entry.Value)
                        conditions.Add(new Condition { Column = "[" + entry.Key + "].[" + item.ColumnName + "]", Schema = table.TableSchema.Columns[item.ColumnName], Operator = item.ComparisonOperator, Value = item.ColumnValue });
                }
            }
            return conditions;
        }

        private DbCommand CreateSelect(List<Condition> conditions, bool withRelations, string orderBy)
        {
            var query = new StringBuilder();
            // For a table Orders this gives "SELECT Orders.* FROM Orders". Joined tables only
            // filter and multiply rows and add no columns to the result.
            query.AppendFormat("SELECT\t{0}.*\nFROM\t{0}", Definition.TableName);
            return CreateCommand(query, conditions, withRelations, orderBy);
        }

        private int Count(List<Condition> conditions, bool withRelations)
        {
            var query = new StringBuilder();
            // The FROM, joins and WHERE are the same as in the select, but there is no ORDER BY.
            query.AppendFormat("SELECT\tCOUNT(*)\nFROM\t{0}", Definition.TableName);
            DbCommand command = CreateCommand(query, conditions, withRelations, null);
            try
            {
                return Convert.ToInt32(dataProvider.ExecuteScalar(command));
            }
            catch (Exception err)
            {
                // The error is logged either way. It is rethrown unless the definition ignores
                // data source errors, in which case the count is 0.
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table {0}.", Definition.TableName), err);
                if (!Definition.IgnoreDataSourceErrors)
                {
                    throw;
                }
            }
            return 0;
        }

        private DbCommand CreateCommand(StringBuilder query, List<Condition> conditions, bool withRelations, string orderBy)
        {
            if (withRelations)
            {
                foreach (DbDataSourceRelation relation in Definition.Relations)
                {
                    var destination = (DbTableDataSourceDefinition)relation.DestinationData.ResolveDataSource();
                    // A LeftJoin relation named Cust to table Customers on CustomerId = Id gives
                    // "LEFT JOIN Customers AS [Cust] ON Orders.[CustomerId] = [Cust].[Id]". A
                    // cross join gets no ON clause.
                    query.AppendFormat("\n\t{0} {1} AS [{2}]", GetJoinString(relation.DataSourceRelationType), destination.TableName, relation.Name);
                    if (relation.DataSourceRelationType != DbDataSourceRelationType.CrossJoin)
                        query.AppendFormat(" ON {0}.[{1}] = [{2}].[{3}]", Definition.TableName, relation.SourceFieldName, relation.Name, relation.DestinationFieldName);
                }
            }

            var parameters = new List<OleDbParameter>();
            if (conditions.Count > 0)
            {
                query.Append("\nWHERE\t");
                // string.Join enumerates the Select lazily and in order, so parameters fills as
                // the markers are written. For example, A = 5, B IS NULL and C > 3 give "A = ? AND
                // B IS NULL AND C > ?" with p0 = 5 and p1 = 3.
                query.Append(string.Join(" AND ", conditions.Select(c =>
                {
                    // Null tests take no value, so they add neither a marker nor a parameter.
                    if (c.Operator == DbComparisonOperator.IsNull || c.Operator == DbComparisonOperator.IsNotNull)
                        return c.Column + " " + GetComparisonOperator(c.Operator);
                    // OLE DB binds ? markers by position; the names p0, p1 and so on only label
                    // them. Type and size come from the column's schema.
                    parameters.Add(new OleDbParameter { ParameterName = "p" + parameters.Count, DbType = c.Schema.DbType, Size = c.Schema.Size, Value = FixNull(c.Value) });
                    return c.Column + " " + GetComparisonOperator(c.Operator) + " ?";
                })));
            }

            if (!string.IsNullOrEmpty(orderBy))
            {
                // orderBy is appended as raw text, so it must already be a valid ORDER BY list,
                // for example "Orders.[Total] DESC".
                query.AppendFormat("\nORDER\tBY {0}", orderBy);
            }

            DbCommand command = dataProvider.CreateCommandByCommandType(CommandType.Text, query.ToString());
            command.CommandTimeout = this.dbDataSourceDefinition.CommandTimeout;
            // AddRange must come after the string.Join above, because only that call fills the
            // list.
            command.Parameters.AddRange(parameters.ToArray());
            return command;
        }

        private static string GetComparisonOperator(DbComparisonOperator comparisonOperator)
        {
            switch (comparisonOperator)
            {
                case DbComparisonOperator.Equals: return "=";
                case DbComparisonOperator.Greater: return ">";
                case DbComparisonOperator.Less: return "<";
                case DbComparisonOperator.GreaterOrEqual: return ">=";
                case DbComparisonOperator.LessOrEqual: return "<=";
                case DbComparisonOperator.NotEqual: return "<>";
                // NotGreater and NotLess reuse <= and >=, since "not greater" means "at most".
                case DbComparisonOperator.NotGreater: return "<=";
                case DbComparisonOperator.NotLess: return ">=";
                case DbComparisonOperator.Like: return "LIKE";
                case DbComparisonOperator.IsNull: return "IS NULL";
                case DbComparisonOperator.IsNotNull: return "IS NOT NULL";
                // Any other operator aborts building the query.
                default: throw new NotSupportedException("The specified comparison operator is not supported.");
            }
        }

        private static string GetJoinString(DbDataSourceRelationType relationType)
        {
            switch (relationType)
            {
                case DbDataSourceRelationType.InnerJoin: return "INNER JOIN";
                case DbDataSourceRelationType.LeftJoin: return "LEFT JOIN";
                case DbDataSourceRelationType.RightJoin: return "RIGHT JOIN";
                case DbDataSourceRelationType.FullJoin: return "FULL JOIN";
                case DbDataSourceRelationType.CrossJoin: return "CROSS JOIN";
                default: throw new NotSupportedException("The specified data source relation type is not supported.");
            }
        }

        #endregion

        #region Running

        /// <summary>
        /// The whole result, or with a page size the rows of page pageNumber (counted from 1), as a
        /// data set or a reader, as the definition asks.
        /// </summary>
        private object Run(DbCommand command, int pageSize, int pageNumber)
        {
            var definition = Definition;
            // Other return types are refused before any command runs.
            if (definition.ReturnType != DbReturnType.DataSet && definition.ReturnType != DbReturnType.DataReader)
                throw new NotSupportedException("Only DbReturnType.DataReader and DbReturnType.DataSet option are supported for OleDbTableDataSourceExecutor.");

            if (pageSize <= 0)
            {
                try
                {
                    // Without paging the provider returns the whole result. The reader is asked to
                    // close its connection when it is closed.
                    return definition.ReturnType == DbReturnType.DataSet
                        ? (object)dataProvider.ExecuteDataSet(command)
                        : dataProvider.ExecuteReader(command, CommandBehavior.CloseConnection);
                }
                catch (Exception err)
                {
                    DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table {0}.", definition.TableName), err);
                    if (!definition.IgnoreDataSourceErrors)
                    {
                        throw;
                    }
                    // Null, not an empty result, tells the caller that a failure was ignored.
                    return null;
                }
            }

            // A page is always loaded into a DataTable first. For the DataReader return type, the
            // reader then reads that in-memory table, not the database.
            var table = new DataTable("Table");
            if (!Load(table, command, pageSize, pageNumber))
                return null;
            if (definition.ReturnType == DbReturnType.DataReader)
                return table.CreateDataReader();
            var dataSet = new DataSet();
            dataSet.Tables.Add(table);
            return dataSet;
        }

        private bool Load(DataTable table, DbCommand command, int pageSize, int pageNumber)
        {
            try
            {
                if (pageSize <= 0)
                {
                    dataProvider.LoadDataTable(command, table);
                }
                else
                {
                    // At the end of this block the wrapper closes a connection it opened, and it
                    // leaves an ambient scope's connection open.
                    using (var connection = dataProvider.GetOpenConnection())
                    using (DbDataAdapter adapter = dataProvider.GetDataAdapter())
                    {
                        command.Connection = connection.Connection;
                        adapter.SelectCommand = command;
                        // The adapter reads and drops the rows before the page. pageNumber 3 with
                        // pageSize 20 skips 40 rows and keeps up to 20, while pageNumber 0 or 1
                        // starts at row 0.
                        adapter.Fill(Math.Max(pageNumber - 1, 0) * pageSize, pageSize, table);
                    }
                }
                return true;
            }
            catch (Exception err)
            {
                DiagnosticUtility.EventLog.LogError(string.Format("Failed to get data from the table {0}.", Definition.TableName), err);
                if (!Definition.IgnoreDataSourceErrors)
                {
                    throw;
                }
                // False tells Run to return null for an ignored failure.
                return false;
            }
        }

        #endregion
    }
}
