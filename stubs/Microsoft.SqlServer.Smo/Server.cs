// Stands in for the server and database objects of SQL Server Management Objects (SMO), which no
// package serves with the System.Data.SqlClient API part 033 calls. Objects are looked up in the
// catalog views (sys.objects) over the ServerConnection; object scripts come from the modules'
// stored definitions.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Sdk.Sfc;

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server
    {
        private readonly Dictionary<Type, StringCollection> initFields = new Dictionary<Type, StringCollection>();

        public Server(ServerConnection serverConnection)
        {
            if (serverConnection == null)
                throw new ArgumentNullException("serverConnection");
            ConnectionContext = serverConnection;
            Databases = new DatabaseCollection(this);
        }

        public ServerConnection ConnectionContext { get; private set; }

        public DatabaseCollection Databases { get; private set; }

        /// <summary>
        /// The properties fetched when objects of the type are listed.
        /// </summary>
        public StringCollection GetDefaultInitFields(Type typeObject)
        {
            StringCollection fields;
            var copy = new StringCollection();
            if (initFields.TryGetValue(typeObject, out fields))
                foreach (string field in fields)
                    copy.Add(field);
            else
                copy.Add("Name");
            return copy;
        }

        public void SetDefaultInitFields(Type typeObject, params string[] fields)
        {
            var collection = new StringCollection();
            collection.AddRange(fields);
            initFields[typeObject] = collection;
        }

        public void SetDefaultInitFields(Type typeObject, StringCollection fields)
        {
            var collection = new StringCollection();
            if (fields != null)
                foreach (string field in fields)
                    collection.Add(field);
            initFields[typeObject] = collection;
        }

        internal SqlCommand CreateCommand(string databaseName, string text)
        {
            ConnectionContext.Connect();
            var command = new SqlCommand(text, ConnectionContext.SqlConnectionObject) { CommandTimeout = ConnectionContext.StatementTimeout };
            if (!string.IsNullOrEmpty(databaseName) && databaseName != ConnectionContext.SqlConnectionObject.Database)
                command.CommandText = "USE [" + databaseName.Replace("]", "]]") + "];\n" + text;
            return command;
        }
    }

    public sealed class DatabaseCollection
    {
        private readonly Server server;

        internal DatabaseCollection(Server server)
        {
            this.server = server;
        }

        public Database this[string name]
        {
            get
            {
                using (SqlCommand command = server.CreateCommand(null, "SELECT COUNT(*) FROM sys.databases WHERE name = @name"))
                {
                    command.Parameters.AddWithValue("@name", name);
                    // Each lookup runs a query against sys.databases and builds a new Database
                    // object, so two reads of the same name give two distinct instances in this
                    // stub, unlike SMO, which keeps the databases it has loaded in its collection.
                    return Convert.ToInt32(command.ExecuteScalar()) > 0 ? new Database(server, name) : null;
                }
            }
        }
    }

    public class Database
    {
        internal Database(Server server, string name)
        {
            Parent = server;
            Name = name;
            Tables = new TableCollection(this);
            Views = new ViewCollection(this);
            StoredProcedures = new StoredProcedureCollection(this);
            UserDefinedFunctions = new UserDefinedFunctionCollection(this);
            Triggers = new DatabaseDdlTriggerCollection(this);
        }

        public Server Parent { get; private set; }

        public string Name { get; private set; }

        public Urn Urn
        {
            get { return new Urn("Server[@Name='" + Quote(Parent.ConnectionContext.SqlConnectionObject.DataSource) + "']/Database[@Name='" + Quote(Name) + "']"); }
        }

        /// <summary>
        /// Whether the database collation compares names case-sensitively.
        /// </summary>
        public bool CaseSensitive
        {
            get
            {
                using (SqlCommand command = CreateCommand("SELECT CAST(DATABASEPROPERTYEX(DB_NAME(), 'Collation') AS nvarchar(128))"))
                    return Convert.ToString(command.ExecuteScalar()).IndexOf("_CS", StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }

        public TableCollection Tables { get; private set; }

        public ViewCollection Views { get; private set; }

        public StoredProcedureCollection StoredProcedures { get; private set; }

        public UserDefinedFunctionCollection UserDefinedFunctions { get; private set; }

        public DatabaseDdlTriggerCollection Triggers { get; private set; }

        /// <summary>
        /// One row per user object of the asked kinds: DatabaseObjectTypes, Schema, Name, Urn.
        /// </summary>
        public DataTable EnumObjects(DatabaseObjectTypes types)
        {
            var table = new DataTable("EnumObjects");
            table.Columns.Add("DatabaseObjectTypes", typeof(string));
            table.Columns.Add("Schema", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Urn", typeof(string));

            // Only user objects (is_ms_shipped = 0) of four kinds are listed in this stub, unlike
            // SMO's EnumObjects, which covers many more kinds of database object.
            using (SqlCommand command = CreateCommand(
                "SELECT s.name, o.name, o.type FROM sys.objects o INNER JOIN sys.schemas s ON o.schema_id = s.schema_id WHERE o.is_ms_shipped = 0 AND o.type IN ('U', 'V', 'P', 'FN', 'IF', 'TF') ORDER BY s.name, o.name"))
            using (SqlDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    DatabaseObjectTypes type = ObjectKind.ToObjectType(reader.GetString(2).Trim());
                    if ((types & type) == 0)
                        continue;
                    string schema = reader.GetString(0), name = reader.GetString(1);
                    table.Rows.Add(type.ToString(), schema, name, Urn.Value + "/" + type + "[@Name='" + Quote(name) + "' and @Schema='" + Quote(schema) + "']");
                }
            }
            return table;
        }

        internal SqlCommand CreateCommand(string text)
        {
            return Parent.CreateCommand(Name, text);
        }

        internal static string Quote(string value)
        {
            return (value ?? string.Empty).Replace("'", "''");
        }
    }

    /// <summary>
    /// This stub's flags name only four kinds plus All, where SMO's DatabaseObjectTypes names many
    /// more.
    /// </summary>
    [Flags]
    public enum DatabaseObjectTypes : long
    {
        Table = 1,
        View = 2,
        StoredProcedure = 4,
        UserDefinedFunction = 8,
        All = Table | View | StoredProcedure | UserDefinedFunction
    }

    /// <summary>
    /// The catalog (sys.objects) type codes of each kind of object.
    /// </summary>
    internal static class ObjectKind
    {
        internal const string Table = "'U'";
        internal const string View = "'V'";
        internal const string StoredProcedure = "'P'";
        internal const string Function = "'FN', 'IF', 'TF'";
        internal const string Trigger = "'TR'";

        internal static DatabaseObjectTypes ToObjectType(string typeCode)
        {
            switch (typeCode)
            {
                case "U": return DatabaseObjectTypes.Table;
                case "V": return DatabaseObjectTypes.View;
                case "P": return DatabaseObjectTypes.StoredProcedure;
                default: return DatabaseObjectTypes.UserDefinedFunction;
            }
        }
    }
}
