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

namespace SelleZo.Tests.Persistence
{
	/// <summary>
	/// The tests' list of system tables, which the engine's system data manager reads when it is
	/// created: the tables a test puts in <see cref="Tables"/> under their data source ids (each
	/// keyed by its primary key columns), read and written in memory. A site's configuration names
	/// empty tables to add ("tables": "name:data source id;..."), each keyed by fldGuid with a name
	/// column fldName. A system data model's table that the engine reads through a system table's id
	/// is queried here too (equal values, order, page).
	/// </summary>
	public sealed class MemorySystemDataSourceProvider : IDbSystemDataSourceProvider
	{
		public static readonly Dictionary<Guid, DataTable> Tables = new Dictionary<Guid, DataTable>();

		public void Initialize(NameValueCollection config)
		{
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
				var conditions = call.ArgCount > 0 ? call.Args[0] as DbDataSourceExecutionFilter : null;
				if (call.MethodName == "Execute" && conditions != null)
				{
					// A system data model's query: the rows equal to the filter's values, in the order given, a page of them.
					DataTable found = rows.Clone();
					foreach (DataRow row in rows.Rows.Cast<DataRow>().Where(r => conditions.All(c => Equals(r[c.ColumnName], c.ColumnValue))))
						found.ImportRow(row);
					string orderBy = call.Args.OfType<string>().FirstOrDefault();
					if (!string.IsNullOrEmpty(orderBy))
						found = new DataView(found) { Sort = orderBy }.ToTable();
					int[] page = call.Args.Skip(1).Take(2).OfType<int>().ToArray();
					object[] args = call.Args.ToArray();
					if (call.MethodBase.GetParameters().Last().IsOut)
						args[args.Length - 1] = found.Rows.Count;
					if (page.Length == 2)
						found = found.Rows.Cast<DataRow>().Skip(page[0] * (page[1] - 1)).Take(page[0]).Aggregate(found.Clone(), (t, r) => { t.ImportRow(r); return t; });
					return new ReturnMessage(found, args, args.Length, call.LogicalCallContext, call);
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
		}
	}
}
