using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;

namespace SelleZo.Sequence.Data
{
	/// <summary>
	/// Reads and changes the structure of one database table through plain ADO.NET. Providers
	/// with richer tools (SQL Server) derive from it; the others use it as it is.
	/// </summary>
	public class DbTableManager : IDisposable
	{
		private readonly IDbDataTable definition;
		private DbConnection connection;

		protected DbTableManager(IDbDataTable definition)
		{
			this.definition = definition;
		}

		protected IDbDataTable Definition => definition;

		protected virtual DbConnection Connection
		{
			get
			{
				if (connection == null)
				{
					var factory = DbProviderFactories.GetFactory(definition.ConnectionDefinition.Provider);
					connection = factory.CreateConnection();
					connection.ConnectionString = definition.ConnectionDefinition.ConnectionString;
				}
				if (connection.State != ConnectionState.Open)
					connection.Open();
				return connection;
			}
		}

		/// <summary>
		/// True when the table or view is in the database's table list.
		/// </summary>
		public virtual bool Exists()
		{
			return FindTableRow() != null;
		}

		public virtual bool IsView()
		{
			DataRow row = FindTableRow();
			return row != null && string.Equals(row["TABLE_TYPE"] as string, "VIEW", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The columns and key columns the provider reports for the table, frozen read-only.
		/// </summary>
		public virtual DbTableSchema GetTableSchema()
		{
			var schema = new DbTableSchema();
			schema.IsView = IsView();
			using (DbCommand command = Connection.CreateCommand())
			{
				command.CommandText = "SELECT * FROM " + definition.FullName + " WHERE 1 = 0";
				using (DbDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
				{
					DataTable table = reader.GetSchemaTable();
					foreach (DataRow row in table.Rows)
					{
						var column = new DbTableColumn
						{
							ColumnName = (string)row["ColumnName"],
							Ordinal = Convert.ToInt32(row["ColumnOrdinal"]),
							Size = ToInt(row, "ColumnSize"),
							Precision = ToInt(row, "NumericPrecision"),
							Scale = ToInt(row, "NumericScale"),
							DbType = DbTypeConvertor.ToDbType((Type)row["DataType"]),
							IsKey = ToBool(row, "IsKey"),
							IsUnique = ToBool(row, "IsUnique"),
							IsLong = ToBool(row, "IsLong"),
							AllowDbNull = ToBool(row, "AllowDBNull"),
							IsAutoIncrement = ToBool(row, "IsAutoIncrement")
						};
						schema.AddColumn(column);
						if (column.IsKey)
							schema.AddPrimaryKeyColumn(column);
					}
				}
			}
			schema.SetReadOnly();
			return schema;
		}

		/// <summary>
		/// Creates the table with the mandatory fields first, then the persistence fields.
		/// </summary>
		public virtual void CreateTable(IPersistenceManager persistenceManager)
		{
			var fields = GetFields(persistenceManager).ToList();
			var text = new StringBuilder("CREATE TABLE " + definition.FullName + " (");
			text.Append(string.Join(", ", fields.Select(GetColumnDefinition)));
			text.Append(")");
			Execute(text.ToString());
		}

		/// <summary>
		/// Adds the fields the table lacks; existing columns are left as they are.
		/// </summary>
		public virtual void UpdateTable(IPersistenceManager persistenceManager)
		{
			var existing = new HashSet<string>(GetTableSchema().Columns.Select(c => c.ColumnName), StringComparer.OrdinalIgnoreCase);
			foreach (IDbDataField field in GetFields(persistenceManager))
			{
				if (!existing.Contains(field.DbFieldName))
					Execute("ALTER TABLE " + definition.FullName + " ADD " + GetColumnDefinition(field));
			}
		}

		public virtual void CreateTable(string[] scripts)
		{
			Execute(scripts);
		}

		public virtual void CreateTriggers(string[] scripts)
		{
			Execute(scripts);
		}

		public virtual void CreateIndexes(string[] scripts)
		{
			Execute(scripts);
		}

		/// <summary>
		/// Like the table's scripts, a table's trigger and index scripts need the provider's own tools.
		/// </summary>
		public virtual string[] GetTriggersScripts()
		{
			throw new NotSupportedException();
		}

		public virtual string[] GetIndexesScripts()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Scripting a table needs the provider's own tools; plain ADO.NET has none.
		/// </summary>
		public virtual string[] GetTableScripts()
		{
			throw new NotSupportedException();
		}

		protected void Execute(params string[] scripts)
		{
			foreach (string script in scripts)
			{
				using (DbCommand command = Connection.CreateCommand())
				{
					command.CommandText = script;
					command.ExecuteNonQuery();
				}
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing && connection != null)
			{
				connection.Dispose();
				connection = null;
			}
		}

		private DataRow FindTableRow()
		{
			DataTable tables = Connection.GetSchema("Tables");
			return tables.Rows.Cast<DataRow>().FirstOrDefault(r =>
				string.Equals(r["TABLE_NAME"] as string, definition.ObjectName, StringComparison.OrdinalIgnoreCase)
				&& (!tables.Columns.Contains("TABLE_SCHEMA") || string.IsNullOrEmpty(definition.SchemaName)
					|| string.Equals(r["TABLE_SCHEMA"] as string, definition.SchemaName, StringComparison.OrdinalIgnoreCase)));
		}

		private static IEnumerable<IDbDataField> GetFields(IPersistenceManager persistenceManager)
		{
			var mandatory = persistenceManager.GetMandatoryFields() ?? Enumerable.Empty<IDbDataField>();
			var persisted = persistenceManager.GetPersistanceFields() ?? Enumerable.Empty<IDbDataField>();
			return mandatory.Concat(persisted).GroupBy(f => f.DbFieldName, StringComparer.OrdinalIgnoreCase).Select(g => g.First());
		}

		private static string GetColumnDefinition(IDbDataField field)
		{
			return field.DbFieldName + " " + GetSqlType(field.DbFieldType, field.DbFieldSize) + (field.DbFieldIsNullable ? " NULL" : " NOT NULL");
		}

		/// <summary>
		/// The ANSI type name for a DbType; sized strings and binaries take the field's size, or
		/// the widest form when it has none.
		/// </summary>
		internal static string GetSqlType(DbType type, int? size)
		{
			string length = size.HasValue && size.Value > 0 ? "(" + size.Value + ")" : "(max)";
			switch (type)
			{
				case DbType.AnsiString: return "varchar" + length;
				case DbType.AnsiStringFixedLength: return "char" + length;
				case DbType.String: return "nvarchar" + length;
				case DbType.StringFixedLength: return "nchar" + length;
				case DbType.Binary: return "varbinary" + length;
				case DbType.Boolean: return "bit";
				case DbType.Byte: return "tinyint";
				case DbType.Int16: return "smallint";
				case DbType.Int32: return "int";
				case DbType.Int64: return "bigint";
				case DbType.Decimal:
				case DbType.Currency: return "decimal(19, 4)";
				case DbType.Double: return "float";
				case DbType.Single: return "real";
				case DbType.Date: return "date";
				case DbType.DateTime: return "datetime";
				case DbType.DateTime2: return "datetime2";
				case DbType.DateTimeOffset: return "datetimeoffset";
				case DbType.Time: return "time";
				case DbType.Guid: return "uniqueidentifier";
				case DbType.Xml: return "xml";
				default: throw new NotSupportedException(type.ToString());
			}
		}

		private static int ToInt(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && row[column] != DBNull.Value ? Convert.ToInt32(row[column]) : 0;
		}

		private static bool ToBool(DataRow row, string column)
		{
			return row.Table.Columns.Contains(column) && row[column] != DBNull.Value && Convert.ToBoolean(row[column]);
		}
	}
}
