// Stands in for the schema objects of SQL Server Management Objects (SMO), which no package serves
// with the System.Data.SqlClient API part 033 calls. A module (procedure, view, function, trigger)
// scripts from its stored definition; a table from its columns in the database's catalog.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Smo
{
    public abstract class ScriptSchemaObjectBase
    {
        internal ScriptSchemaObjectBase(Database database, string name, string schema)
        {
            Database = database;
            Name = name;
            Schema = string.IsNullOrEmpty(schema) ? "dbo" : schema;
        }

        internal Database Database { get; private set; }

        public string Name { get; set; }

        public string Schema { get; set; }

        internal string QuotedName
        {
            get { return "[" + Schema.Replace("]", "]]") + "].[" + Name.Replace("]", "]]") + "]"; }
        }

        internal abstract string DropKeyword { get; }

        /// <summary>
        /// The drop script (ScriptDrops) or the stored definition of the module.
        /// </summary>
        public virtual StringCollection Script(ScriptingOptions scriptingOptions)
        {
            var script = new StringCollection();
            if (scriptingOptions != null && scriptingOptions.ScriptDrops)
            {
                string drop = "DROP " + DropKeyword + " " + QuotedName;
                script.Add(scriptingOptions.IncludeIfNotExists
                    ? "IF OBJECT_ID(N'" + QuotedName.Replace("'", "''") + "') IS NOT NULL " + drop
                    : drop);
                return script;
            }

            // When drops are not requested, the output is only the stored definition; SMO's Script
            // for a module also gives SET ANSI_NULLS and SET QUOTED_IDENTIFIER statements ahead of
            // it.
            using (SqlCommand command = Database.CreateCommand("SELECT OBJECT_DEFINITION(OBJECT_ID(@name))"))
            {
                command.Parameters.AddWithValue("@name", QuotedName);
                object definition = command.ExecuteScalar();
                if (definition is string)
                    script.Add((string)definition);
            }
            return script;
        }

        public StringCollection Script()
        {
            return Script(new ScriptingOptions());
        }
    }

    public class Table : ScriptSchemaObjectBase
    {
        internal Table(Database database, string name, string schema)
            : base(database, name, schema)
        {
            Indexes = new IndexCollection(this);
            Triggers = new TriggerCollection(this);
        }

        public IndexCollection Indexes { get; private set; }

        public TriggerCollection Triggers { get; private set; }

        internal override string DropKeyword { get { return "TABLE"; } }

        /// <summary>
        /// The drop script, or the CREATE TABLE of the columns the catalog lists (type with its length, precision
        /// and scale, identity, nullability); keys and indexes script from the table's indexes.
        /// </summary>
        public override StringCollection Script(ScriptingOptions scriptingOptions)
        {
            if (scriptingOptions != null && scriptingOptions.ScriptDrops)
                return base.Script(scriptingOptions);

            var columns = new List<string>();
            using (SqlCommand command = Database.CreateCommand(
                @"SELECT c.name, t.name, c.max_length, c.precision, c.scale, c.is_nullable, c.is_identity, ic.seed_value, ic.increment_value
FROM sys.columns c
INNER JOIN sys.types t ON t.user_type_id = c.user_type_id
LEFT JOIN sys.identity_columns ic ON ic.object_id = c.object_id AND ic.column_id = c.column_id
WHERE c.object_id = OBJECT_ID(@table)
ORDER BY c.column_id"))
            {
                command.Parameters.AddWithValue("@table", QuotedName);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        columns.Add("[" + reader.GetString(0).Replace("]", "]]") + "] " + TypeName(reader.GetString(1), reader.GetInt16(2), reader.GetByte(3), reader.GetByte(4))
                            + (reader.GetBoolean(6) ? " IDENTITY(" + reader.GetValue(7) + ", " + reader.GetValue(8) + ")" : string.Empty)
                            + (reader.GetBoolean(5) ? " NULL" : " NOT NULL"));
                    }
                }
            }
            // Only the column list is scripted, with no SET ANSI_NULLS or SET QUOTED_IDENTIFIER
            // statements and no ON filegroup clause, all of which SMO's table script includes.
            return new StringCollection { "CREATE TABLE " + QuotedName + " (" + string.Join(", ", columns) + ")" };
        }

        private static string TypeName(string type, short length, byte precision, byte scale)
        {
            switch (type)
            {
                case "char":
                case "varchar":
                case "binary":
                case "varbinary":
                    return type + "(" + (length == -1 ? "max" : length.ToString()) + ")";
                case "nchar":
                case "nvarchar":
                    return type + "(" + (length == -1 ? "max" : (length / 2).ToString()) + ")";
                case "decimal":
                case "numeric":
                    return type + "(" + precision + ", " + scale + ")";
                case "time":
                case "datetime2":
                case "datetimeoffset":
                    return type + "(" + scale + ")";
                default:
                    return type;
            }
        }
    }

    public class View : ScriptSchemaObjectBase
    {
        internal View(Database database, string name, string schema) : base(database, name, schema) { }

        internal override string DropKeyword { get { return "VIEW"; } }
    }

    public class StoredProcedure : ScriptSchemaObjectBase
    {
        internal StoredProcedure(Database database, string name, string schema) : base(database, name, schema) { }

        internal override string DropKeyword { get { return "PROCEDURE"; } }
    }

    public class UserDefinedFunction : ScriptSchemaObjectBase
    {
        internal UserDefinedFunction(Database database, string name, string schema) : base(database, name, schema) { }

        internal override string DropKeyword { get { return "FUNCTION"; } }
    }

    public class Trigger : ScriptSchemaObjectBase
    {
        internal Trigger(Database database, string name, string schema) : base(database, name, schema) { }

        internal override string DropKeyword { get { return "TRIGGER"; } }
    }

    public class DatabaseDdlTrigger : Trigger
    {
        internal DatabaseDdlTrigger(Database database, string name) : base(database, name, null) { }
    }

    /// <summary>
    /// Only named in the init-field lists.
    /// </summary>
    public class Column
    {
    }

    /// <summary>
    /// Objects of one kind in one database, looked up by name (and schema) in sys.objects; an
    /// object that does not exist is null.
    /// </summary>
    public abstract class SchemaObjectCollection<T> where T : ScriptSchemaObjectBase
    {
        private readonly Database database;
        private readonly string typeCodes;
        private readonly Func<Database, string, string, T> create;

        internal SchemaObjectCollection(Database database, string typeCodes, Func<Database, string, string, T> create)
        {
            this.database = database;
            this.typeCodes = typeCodes;
            this.create = create;
        }

        public T this[string name]
        {
            get { return Find(name, null); }
        }

        public T this[string name, string schema]
        {
            get { return Find(name, schema); }
        }

        public bool Contains(string name)
        {
            return Find(name, null) != null;
        }

        public bool Contains(string name, string schema)
        {
            return Find(name, schema) != null;
        }

        private T Find(string name, string schema)
        {
            // Each lookup queries the catalog and builds a new object, whereas SMO keeps objects
            // cached in the collection and gives back the same instance; when no schema is given,
            // a match from any schema is taken, with dbo first.
            using (SqlCommand command = database.CreateCommand(
                "SELECT TOP 1 s.name, o.name FROM sys.objects o INNER JOIN sys.schemas s ON o.schema_id = s.schema_id WHERE o.type IN (" + typeCodes + ") AND o.name = @name AND (@schema IS NULL OR s.name = @schema) ORDER BY CASE s.name WHEN N'dbo' THEN 0 ELSE 1 END"))
            {
                command.Parameters.AddWithValue("@name", name ?? string.Empty);
                command.Parameters.AddWithValue("@schema", (object)schema ?? DBNull.Value);
                using (SqlDataReader reader = command.ExecuteReader())
                    return reader.Read() ? create(database, reader.GetString(1), reader.GetString(0)) : null;
            }
        }
    }

    public sealed class TableCollection : SchemaObjectCollection<Table>
    {
        internal TableCollection(Database database) : base(database, ObjectKind.Table, (d, n, s) => new Table(d, n, s)) { }
    }

    public sealed class ViewCollection : SchemaObjectCollection<View>
    {
        internal ViewCollection(Database database) : base(database, ObjectKind.View, (d, n, s) => new View(d, n, s)) { }
    }

    public sealed class StoredProcedureCollection : SchemaObjectCollection<StoredProcedure>
    {
        internal StoredProcedureCollection(Database database) : base(database, ObjectKind.StoredProcedure, (d, n, s) => new StoredProcedure(d, n, s)) { }
    }

    public sealed class UserDefinedFunctionCollection : SchemaObjectCollection<UserDefinedFunction>
    {
        internal UserDefinedFunctionCollection(Database database) : base(database, ObjectKind.Function, (d, n, s) => new UserDefinedFunction(d, n, s)) { }
    }

    public sealed class DatabaseDdlTriggerCollection
    {
        private readonly Database database;

        internal DatabaseDdlTriggerCollection(Database database)
        {
            this.database = database;
        }

        public DatabaseDdlTrigger this[string name]
        {
            get
            {
                using (SqlCommand command = database.CreateCommand("SELECT COUNT(*) FROM sys.triggers WHERE parent_class = 0 AND name = @name"))
                {
                    command.Parameters.AddWithValue("@name", name ?? string.Empty);
                    return Convert.ToInt32(command.ExecuteScalar()) > 0 ? new DatabaseDdlTrigger(database, name) : null;
                }
            }
        }
    }

    /// <summary>
    /// The DML triggers of one table.
    /// </summary>
    public sealed class TriggerCollection : IEnumerable
    {
        private readonly Table table;

        internal TriggerCollection(Table table)
        {
            this.table = table;
        }

        public Trigger this[string name]
        {
            get
            {
                using (SqlCommand command = table.Database.CreateCommand("SELECT COUNT(*) FROM sys.triggers WHERE parent_id = OBJECT_ID(@table) AND name = @name"))
                {
                    command.Parameters.AddWithValue("@table", table.QuotedName);
                    command.Parameters.AddWithValue("@name", name ?? string.Empty);
                    return Convert.ToInt32(command.ExecuteScalar()) > 0 ? new Trigger(table.Database, name, table.Schema) : null;
                }
            }
        }

        /// <summary>
        /// The table's triggers as the catalog lists them.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            var triggers = new List<Trigger>();
            using (SqlCommand command = table.Database.CreateCommand("SELECT name FROM sys.triggers WHERE parent_id = OBJECT_ID(@table)"))
            {
                command.Parameters.AddWithValue("@table", table.QuotedName);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                        triggers.Add(new Trigger(table.Database, reader.GetString(0), table.Schema));
                }
            }
            return triggers.GetEnumerator();
        }
    }

    public class PropertyNotSetException : Exception
    {
        public PropertyNotSetException(string propertyName)
            : base("The property '" + propertyName + "' is not set.")
        {
        }
    }
}
