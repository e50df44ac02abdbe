using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its list of system tables, which the engine's system data manager reads when it is
	/// created: the tables a test puts in <see cref="Tables"/> under their data source ids (each
	/// keyed by its primary key columns), read and written in memory. A site's configuration names
	/// empty tables to add ("tables": "name:data source id;..."), each keyed by fldGuid with a name
	/// column fldName.
	/// </summary>
	public sealed class MemorySystemDataSourceProvider : IDbSystemDataSourceProvider
	{
		public static readonly Dictionary<Guid, DataTable> Tables = new Dictionary<Guid, DataTable>();

		public void Initialize(NameValueCollection config)
		{
			MemoryTableManagerFactory.Register();
			foreach (string[] table in (config["tables"] ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(t => t.Split(':')))
			{
				var rows = new DataTable(table[0]);
				rows.PrimaryKey = new[] { rows.Columns.Add("fldGuid", typeof(Guid)) };
				rows.Columns.Add("fldName", typeof(string));
				Tables[new Guid(table[1])] = rows;
			}
		}

		IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources()
		{
			return Tables.Select(table => (DbPredefinedDataSourceDefinition)new MemoryTable(table.Key, table.Value)).ToList();
		}

		IEnumerable<DbPredefinedDataSourceDefinition> IDbSystemDataSourceProvider.GetSystemTablesDataSources(Assembly assembly)
		{
			return assembly == null ? ((IDbSystemDataSourceProvider)this).GetSystemTablesDataSources() : Enumerable.Empty<DbPredefinedDataSourceDefinition>();
		}

		sealed class MemoryTable : DbPredefinedDataSourceDefinition
		{
			readonly DataTable rows;

			public MemoryTable(Guid id, DataTable rows)
				: base(rows.PrimaryKey.Select(c => c.ColumnName).ToArray(), id, true, true)
			{
				TableName = rows.TableName;
				this.rows = rows;
			}

			public override IDataSourceExecutor GetExecutor()
			{
				return (IDataSourceExecutor)new Executor(rows).GetTransparentProxy();
			}
		}

		/// <summary>
		/// Loads the rows that match a filter, inserts a row, and inserts or updates a row by its key.
		/// </summary>
		sealed class Executor : RealProxy
		{
			readonly DataTable rows;

			public Executor(DataTable rows) : base(typeof(IDbTableDataSourceExecutor))
			{
				this.rows = rows;
			}

			public override IMessage Invoke(IMessage msg)
			{
				var call = (IMethodCallMessage)msg;
				if (call.MethodName == "ExecuteInsert" && call.ArgCount == 1)
				{
					DataRow added = rows.NewRow();
					foreach (var value in (IDictionary<string, object>)call.Args[0])
						added[value.Key] = value.Value ?? DBNull.Value;
					rows.Rows.Add(added);
					return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
				}
				if (call.MethodName == "Execute" && call.Args[0] is DbDataSourceExecutionFilter)
					return Select(call, (DbDataSourceExecutionFilter)call.Args[0]);
				if (call.MethodName == "ExecuteDelete" && call.ArgCount == 1)
				{
					var key = (IDictionary<string, object>)call.Args[0];
					List<DataRow> deleted = rows.Rows.Cast<DataRow>().Where(row => key.All(f => Equals(row[f.Key], f.Value))).ToList();
					deleted.ForEach(rows.Rows.Remove);
					return new ReturnMessage(deleted.Count, null, 0, call.LogicalCallContext, call);
				}
				var filter = call.ArgCount == 2 ? call.Args[1] as IDictionary<string, object> : null;
				if (filter == null)
					return new ReturnMessage(new NotSupportedException(call.MethodName), call);
				Func<DataRow, bool> matches = row => filter.All(f => rows.Columns.Contains(f.Key) && Equals(row[f.Key], f.Value));
				if (call.MethodName == "LoadDataTable" && call.ArgCount == 2)
				{
					var table = (DataTable)call.Args[0];
					foreach (DataColumn column in rows.Columns)
						table.Columns.Add(column.ColumnName, column.DataType);
					foreach (DataRow row in rows.Rows.Cast<DataRow>().Where(matches))
						table.Rows.Add(row.ItemArray);
					return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
				}
				if (call.MethodName == "ExecuteInsertOrUpdate")
				{
					DataRow row = rows.Rows.Cast<DataRow>().FirstOrDefault(matches);
					DataRow written = row ?? rows.NewRow();
					foreach (var value in ((IDictionary<string, object>)call.Args[0]).Concat(filter))
						written[value.Key] = value.Value;
					if (row == null)
						rows.Rows.Add(written);
					return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
				}
				return new ReturnMessage(new NotSupportedException(call.MethodName), call);
			}

			/// <summary>
			/// A table query of a data model (filter; filter, order; filter, page size, page number[, order][, out total]):
			/// the rows that meet every condition (a LIKE only as "text%"), in the order asked, the page asked.
			/// </summary>
			IMessage Select(IMethodCallMessage call, DbDataSourceExecutionFilter conditions)
			{
				DataTable found = rows.Clone();
				foreach (DataRow row in rows.Rows.Cast<DataRow>().Where(r => conditions.All(c => Meets(r[c.ColumnName], c))))
					found.ImportRow(row);
				string orderBy = call.Args.OfType<string>().FirstOrDefault();
				if (!string.IsNullOrEmpty(orderBy))
					found = new DataView(found) { Sort = orderBy }.ToTable();
				object[] args = call.Args.ToArray();
				if (call.MethodBase.GetParameters().Last().IsOut)
					args[args.Length - 1] = found.Rows.Count;
				if (call.ArgCount >= 3)
				{
					int size = (int)call.Args[1], skip = ((int)call.Args[2] - 1) * size;
					DataTable page = found.Clone();
					foreach (DataRow row in found.Rows.Cast<DataRow>().Skip(skip).Take(size))
						page.ImportRow(row);
					found = page;
				}
				return new ReturnMessage(found, args, args.Length, call.LogicalCallContext, call);
			}

			static bool Meets(object value, DbDataSourceExecutionFilterItem condition)
			{
				switch (condition.ComparisonOperator)
				{
					case DbComparisonOperator.IsNull: return value == DBNull.Value;
					case DbComparisonOperator.IsNotNull: return value != DBNull.Value;
					// Unlike SQL LIKE, where % and _ are wildcards anywhere in the pattern, this
					// only strips trailing % signs and tests the rest as a case-insensitive
					// prefix. For example, "ab%" matches "ABC", while "%b" is treated as the
					// literal prefix "%b" and matches no ordinary text.
					case DbComparisonOperator.Like: return value is string && ((string)value).StartsWith(((string)condition.ColumnValue).TrimEnd('%'), StringComparison.OrdinalIgnoreCase);
				}
				if (value == DBNull.Value || condition.ColumnValue == null)
					return false;
				object wanted = condition.ColumnValue.GetType() == value.GetType() ? condition.ColumnValue : Convert.ChangeType(condition.ColumnValue, value.GetType());
				int order = System.Collections.Comparer.Default.Compare(value, wanted);
				switch (condition.ComparisonOperator)
				{
					case DbComparisonOperator.Less: return order < 0;
					case DbComparisonOperator.Greater: return order > 0;
					case DbComparisonOperator.LessOrEqual: return order <= 0;
					case DbComparisonOperator.GreaterOrEqual: return order >= 0;
					case DbComparisonOperator.NotEqual: return order != 0;
					default: return order == 0;
				}
			}
		}
	}
}
