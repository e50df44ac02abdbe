using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using SelleZo.Sequence.Data;

namespace SystemDatabase
{
	/// <summary>
	/// The engine's table manager for the stand-in's database provider ("memory"), which the core's fixed list of providers
	/// lacks: it gives the columns of a table held in <see cref="MemorySystemDataSourceProvider.Tables"/> (by its name),
	/// as a system data model's query reads them to parse a where clause over its properties. A table not held there
	/// has no manager, as before.
	/// </summary>
	sealed class MemoryTableManagerFactory : DbTableManagerFactory
	{
		internal static void Register()
		{
			var factories = (Dictionary<string, DbTableManagerFactory>)typeof(DbTableManagerFactory).GetField("factories", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			factories["memory"] = new MemoryTableManagerFactory();
		}

		public override DbTableManager Create(IDbDataTable definition)
		{
			DataTable rows = MemorySystemDataSourceProvider.Tables.Values.FirstOrDefault(t => t.TableName == definition.TableName);
			if (rows == null)
				throw new KeyNotFoundException(definition.TableName);
			return new Manager(definition, rows);
		}

		sealed class Manager : DbTableManager
		{
			readonly DataTable rows;

			public Manager(IDbDataTable definition, DataTable rows) : base(definition)
			{
				this.rows = rows;
			}

			public override bool Exists() { return true; }

			public override bool IsView() { return false; }

			public override DbTableSchema GetTableSchema()
			{
				var schema = new DbTableSchema();
				foreach (DataColumn column in rows.Columns)
				{
					var field = new DbTableColumn { ColumnName = column.ColumnName, Ordinal = column.Ordinal, DbType = DbTypeConvertor.ToDbType(column.DataType), IsKey = rows.PrimaryKey.Contains(column), AllowDbNull = !rows.PrimaryKey.Contains(column) };
					schema.AddColumn(field);
					if (field.IsKey)
						schema.AddPrimaryKeyColumn(field);
				}
				schema.SetReadOnly();
				return schema;
			}
		}
	}
}
