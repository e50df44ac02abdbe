using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Data.Indexes;
using SelleZo.Sequence.Expressions;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Represents a table data source.
    /// </summary>
    [Serializable]
    public class DbTableDataSourceDefinition : DbDataSourceDefinition, IDbDataTable, IDbObject
    {
        /// <summary>
        /// Default schema name for data source.
        /// </summary>
        public const string DefaultSchemaName = "dbo";

        /// <summary>
        /// DbTableDataSourceDefinition constructor.
        /// </summary>
        public DbTableDataSourceDefinition()
        {
        }

        /// <inheritdoc/>
        public override string CommandText
        {
            // CommandText and TableName share the "TableName" slot, so setting either one changes
            // both.
            get => Get<string>("TableName");
            set => Set("TableName", value);
        }

        /// <summary>
        /// Always TableDirect.
        /// </summary>
        public override CommandType CommandType
        {
            // The command type is fixed because the command text is always a table name; setting
            // it throws instead of being silently ignored.
            get => CommandType.TableDirect;
            set => throw ThrowUtil.NotSupportedException(string.Format(Rs.ExTableDataSourceDefinitionSetNotSupported, nameof(CommandType)));
        }

        /// <summary>
        /// Primary key fields.
        /// </summary>
        public virtual string[] PrimaryKeyFields
        {
            get => Get<string[]>("PrimaryKeyFields");
            set => Set("PrimaryKeyFields", value);
        }

        /// <summary>
        /// Key fields.
        /// </summary>
        public virtual string[] KeyFields
        {
            get => Get<string[]>("KeyFields");
            set => Set("KeyFields", value);
        }

        /// <summary>
        /// Values for key.
        /// </summary>
        public virtual SqExpression[] KeyValues
        {
            get => Get<SqExpression[]>("KeyValues");
            set => Set("KeyValues", value);
        }

        /// <summary>
        /// Secondary key fields.
        /// </summary>
        public string[] SecondaryKeyFields
        {
            get => Get<string[]>("SecondaryKeyFields");
            set => Set("SecondaryKeyFields", value);
        }

        /// <summary>
        /// Values for secondary key.
        /// </summary>
        public virtual SqExpression[] SecondaryKeyValues
        {
            get => Get<SqExpression[]>("SecondaryKeyValues");
            set => Set("SecondaryKeyValues", value);
        }

        /// <summary>
        /// True if table is updatable ( not a view ).
        /// </summary>
        [NonPersistable]
        public virtual bool IsUpdatable => !IsView;

        /// <summary>
        /// True if it's a view.
        /// </summary>
        [NonPersistable]
        public virtual bool IsView
        {
            get
            {
                // Reads the field once into a local, so a concurrent ResetTableSchema cannot null
                // it between the check and the use.
                var existingSchema = tableSchema;
                if (existingSchema != null)
                    return existingSchema.IsView;

                // Without a cached schema, each call opens a table manager and asks the database,
                // and nothing is cached here.
                using (var tableManager = this.CreateTableManager())
                    return tableManager.IsView();
            }
        }

        /// <summary>
        /// Full name of table using schema name and object name.
        /// </summary>
        public string TableFullName
        {
            get
            {
                string schemaName = SchemaName;
                // With an empty or null schema the bare table name is used; otherwise "dbo" and
                // "Orders" give "dbo.Orders".
                return string.IsNullOrEmpty(schemaName) ? TableName : schemaName + '.' + TableName;
            }
        }

        /// <inheritdoc/>
        public override DbDataSourceParameterCollection Parameters
        {
            get
            {
                EnsureParameters();
                return base.Parameters;
            }
        }

        /// <inheritdoc/>
        public override DbReturnType ReturnType
        {
            get => Get("ReturnType", DbReturnType.DataReader);
            set => Set("ReturnType", value);
        }

        /// <summary>
        /// Relations to other tables.
        /// </summary>
        public virtual DbDataSourceRelationCollection Relations => GetOrCreate<DbDataSourceRelationCollection>("Relations");

        /// <summary>
        /// Specific implementation in inheriters should ensure that parameters have been created.
        /// </summary>
        protected virtual void EnsureParameters()
        {
            // Reading base.Parameters is the only side effect; overrides build the parameters
            // before the getter returns them.
            var result = base.Parameters;
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return string.Format("{0}, {1}", GetType(), TableName);
        }

#region IDbDataTable Members

        /// <inheritdoc/>
        public string TableName
        {
            get => Get<string>("TableName");
            set => Set("TableName", value);
        }
        #endregion

        /// <summary>
        /// The schema is runtime state: it is not serialized and is loaded again after
        /// deserialization.
        /// </summary>
        [NonSerialized]
        private DbTableSchema tableSchema;

        [NonPersistable]
        public DbTableSchema TableSchema
        {
            get
            {
                // Double-checked lock: the first test skips locking once the schema is loaded, and
                // the second stops two threads both querying the database.
                if (tableSchema == null)
                {
                    lock(SyncRoot)
                    {
                        if (tableSchema == null)
                        {
                            using (var manager = this.CreateTableManager())
                            {
                                tableSchema = manager.GetTableSchema();
                            }
                        }
                    }
                }
                return tableSchema;
            }
        }

        /// <summary>
        /// Clears the cached schema so the next TableSchema or IsView read goes back to the
        /// database.
        /// </summary>
        public virtual void ResetTableSchema()
        {
            lock (SyncRoot)
            {
                tableSchema = null;
            }
        }

        internal virtual void SetTableSchema(DbTableSchema tableSchema)
        {
            lock (SyncRoot)
                this.tableSchema = tableSchema;
        }

#region IDbObject Members

        string IDbObject.ObjectName
        {
            get => TableName;
            set => TableName = value;
        }

        IDbConnectionDefinition IDbObject.ConnectionDefinition => ConnectionDefinition;
        #endregion

#region IDbDataTable Members

        /// <inheritdoc/>
        public string SchemaName
        {
            // An unset schema name reads as "dbo", so TableFullName is schema-qualified unless it
            // is set to empty on purpose.
            get => Get(nameof(SchemaName), DefaultSchemaName);
            set => Set(nameof(SchemaName), value);
        }

        /// <inheritdoc/>
        public string FullName => TableFullName;

        #endregion

        /// <summary>
        /// True when the column is one of the key fields (case-insensitive).
        /// </summary>
        public bool IsKeyExists(string columnName)
        {
            string[] keyFields = KeyFields;
            return keyFields != null && keyFields.Any(k => string.Equals(k, columnName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The index that identifies the data source's rows: one clustered index over the key
        /// fields (the persistence managers leave the primary key on fldId non-clustered then).
        /// </summary>
        public IEnumerable<IDbTableIndex> GetTableIndexes()
        {
            string[] keyFields = (KeyFields ?? new string[0]).Where(k => !string.IsNullOrEmpty(k)).ToArray();
            if (keyFields.Length == 0)
            {
                return new List<IDbTableIndex>();
            }

            var index = new DbTableIndex { IsClustered = true, Name = DbTableIndexManager.IndexNamePrefix + TableName + "_" + string.Join("_", keyFields) };
            foreach (string keyField in keyFields)
            {
                index.Columns.Add(new DbIndexColumn { Name = keyField, ColumnOrdering = eColumnOrderType.Ascending });
            }
            return new List<IDbTableIndex> { index };
        }
    }
}
