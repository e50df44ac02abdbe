// Stands in for the index and foreign key objects of SQL Server Management Objects (SMO), which no
// package serves with the System.Data.SqlClient API part 033 calls. A table's existing indexes are
// read from sys.indexes and script as their DDL; dropping an index and creating a foreign key run their DDL at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlClient;

namespace Microsoft.SqlServer.Management.Smo
{
    public enum IndexKeyType
    {
        None,
        DriPrimaryKey,
        DriUniqueKey
    }

    public enum DataCompressionType
    {
        None = 0,
        Row = 1,
        Page = 2,
        ColumnStore = 3,
        ColumnStoreArchive = 4
    }

    public enum ForeignKeyAction
    {
        NoAction,
        Cascade,
        SetNull,
        SetDefault
    }

    public class Index
    {
        public Index(Table parent, string name)
        {
            Parent = parent;
            Name = name;
            IndexedColumns = new IndexedColumnCollection();
            PhysicalPartitions = new PhysicalPartitionCollection();
        }

        public Table Parent { get; private set; }

        public string Name { get; set; }

        public bool IsClustered { get; set; }

        public IndexKeyType IndexKeyType { get; set; }

        public string FilterDefinition { get; set; }

        public IndexedColumnCollection IndexedColumns { get; private set; }

        public PhysicalPartitionCollection PhysicalPartitions { get; private set; }

        public void DropIfExists()
        {
            using (SqlCommand command = Parent.Database.CreateCommand(
                "IF EXISTS (SELECT 1 FROM sys.indexes WHERE object_id = OBJECT_ID(@table) AND name = @name) " +
                (IndexKeyType == IndexKeyType.None
                    ? "DROP INDEX [" + Name.Replace("]", "]]") + "] ON " + Parent.QuotedName
                    : "ALTER TABLE " + Parent.QuotedName + " DROP CONSTRAINT [" + Name.Replace("]", "]]") + "]")))
            {
                command.Parameters.AddWithValue("@table", Parent.QuotedName);
                command.Parameters.AddWithValue("@name", Name);
                command.ExecuteNonQuery();
            }
            Parent.Indexes.Remove(this);
        }

        /// <summary>
        /// The index's CREATE INDEX (key columns, included columns, filter), or for a primary or unique key the
        /// ALTER TABLE that adds its constraint.
        /// </summary>
        public System.Collections.Specialized.StringCollection Script(ScriptingOptions scriptingOptions)
        {
            // scriptingOptions is never read, so the result is always the create statement, unlike
            // SMO, which gives the drop script when ScriptDrops is set.
            var key = new List<string>();
            var included = new List<string>();
            foreach (IndexedColumn column in IndexedColumns)
            {
                string name = "[" + column.Name.Replace("]", "]]") + "]";
                if (column.IsIncluded)
                    included.Add(name);
                else
                    key.Add(name + (column.Descending ? " DESC" : " ASC"));
            }

            string index = "[" + Name.Replace("]", "]]") + "]";
            string kind = IsClustered ? "CLUSTERED" : "NONCLUSTERED";
            string script = IndexKeyType == IndexKeyType.None
                ? "CREATE " + kind + " INDEX " + index + " ON " + Parent.QuotedName + " (" + string.Join(", ", key) + ")"
                    + (included.Count > 0 ? " INCLUDE (" + string.Join(", ", included) + ")" : string.Empty)
                    + (string.IsNullOrEmpty(FilterDefinition) ? string.Empty : " WHERE " + FilterDefinition)
                : "ALTER TABLE " + Parent.QuotedName + " ADD CONSTRAINT " + index + (IndexKeyType == IndexKeyType.DriPrimaryKey ? " PRIMARY KEY " : " UNIQUE ") + kind + " (" + string.Join(", ", key) + ")";
            return new System.Collections.Specialized.StringCollection { script };
        }
    }

    public class IndexedColumn
    {
        private bool? isIncluded;
        private bool? descending;

        public IndexedColumn(Index index, string name)
        {
            Parent = index;
            Name = name;
        }

        public IndexedColumn(Index index, string name, bool descending)
            : this(index, name)
        {
            this.descending = descending;
        }

        public Index Parent { get; private set; }

        public string Name { get; set; }

        public bool IsIncluded
        {
            get { if (!isIncluded.HasValue) throw new PropertyNotSetException("IsIncluded"); return isIncluded.Value; }
            set { isIncluded = value; }
        }

        public bool Descending
        {
            get { if (!descending.HasValue) throw new PropertyNotSetException("Descending"); return descending.Value; }
            set { descending = value; }
        }
    }

    public sealed class IndexedColumnCollection : IEnumerable
    {
        private readonly List<IndexedColumn> columns = new List<IndexedColumn>();

        public void Add(IndexedColumn column)
        {
            columns.Add(column);
        }

        public int Count { get { return columns.Count; } }

        public IEnumerator GetEnumerator()
        {
            return columns.GetEnumerator();
        }
    }

    public class PhysicalPartition
    {
        public PhysicalPartition(Index index, int partitionNumber, DataCompressionType dataCompressionType)
        {
            Parent = index;
            PartitionNumber = partitionNumber;
            DataCompression = dataCompressionType;
        }

        public Index Parent { get; private set; }

        public int PartitionNumber { get; private set; }

        public DataCompressionType DataCompression { get; set; }
    }

    public sealed class PhysicalPartitionCollection : IEnumerable
    {
        private readonly List<PhysicalPartition> partitions = new List<PhysicalPartition>();

        public void Add(PhysicalPartition partition)
        {
            partitions.Add(partition);
        }

        public IEnumerator GetEnumerator()
        {
            return partitions.GetEnumerator();
        }
    }

    /// <summary>
    /// The indexes of one table: those in the database, read on first use, and those added since.
    /// </summary>
    public sealed class IndexCollection : IEnumerable
    {
        private readonly Table table;
        private List<Index> indexes;

        internal IndexCollection(Table table)
        {
            this.table = table;
        }

        public Index this[string name]
        {
            get { return Items.Find(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase)); }
        }

        public void Add(Index index)
        {
            // Adding only lists the index in memory and nothing reaches the database; this Index
            // has no Create method, unlike SMO, where index.Create() runs the CREATE INDEX.
            Items.Add(index);
        }

        internal void Remove(Index index)
        {
            Items.Remove(index);
        }

        public IEnumerator GetEnumerator()
        {
            return Items.ToArray().GetEnumerator();
        }

        private List<Index> Items
        {
            get
            {
                if (indexes == null)
                    indexes = Load();
                return indexes;
            }
        }

        private List<Index> Load()
        {
            var result = new List<Index>();
            using (SqlCommand command = table.Database.CreateCommand(
                @"SELECT i.name, i.type, i.is_primary_key, i.is_unique_constraint, i.filter_definition, c.name, ic.is_descending_key, ic.is_included_column
FROM sys.indexes i
INNER JOIN sys.index_columns ic ON ic.object_id = i.object_id AND ic.index_id = i.index_id
INNER JOIN sys.columns c ON c.object_id = ic.object_id AND c.column_id = ic.column_id
WHERE i.object_id = OBJECT_ID(@table) AND i.name IS NOT NULL
ORDER BY i.index_id, ic.key_ordinal, ic.index_column_id"))
            {
                command.Parameters.AddWithValue("@table", table.QuotedName);
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    Index index = null;
                    while (reader.Read())
                    {
                        string name = reader.GetString(0);
                        if (index == null || index.Name != name)
                        {
                            // Indexes read from the catalog get no PhysicalPartitions entries,
                            // while SMO fills an index's PhysicalPartitions from the database.
                            index = new Index(table, name)
                            {
                                IsClustered = reader.GetByte(1) == 1,
                                IndexKeyType = reader.GetBoolean(2) ? IndexKeyType.DriPrimaryKey : reader.GetBoolean(3) ? IndexKeyType.DriUniqueKey : IndexKeyType.None,
                                FilterDefinition = reader.IsDBNull(4) ? null : reader.GetString(4)
                            };
                            result.Add(index);
                        }
                        index.IndexedColumns.Add(new IndexedColumn(index, reader.GetString(5), reader.GetBoolean(6)) { IsIncluded = reader.GetBoolean(7) });
                    }
                }
            }
            return result;
        }
    }

    public class ForeignKey
    {
        public ForeignKey(Table table, string name)
        {
            Parent = table;
            Name = name;
            Columns = new ForeignKeyColumnCollection();
        }

        public Table Parent { get; private set; }

        public string Name { get; set; }

        public ForeignKeyColumnCollection Columns { get; private set; }

        public string ReferencedTable { get; set; }

        public string ReferencedTableSchema { get; set; }

        public ForeignKeyAction DeleteAction { get; set; }

        /// <summary>
        /// Adds the constraint to the table in the database.
        /// </summary>
        public void Create()
        {
            var columns = new List<string>();
            var referenced = new List<string>();
            foreach (ForeignKeyColumn column in Columns)
            {
                columns.Add(Bracket(column.Name));
                referenced.Add(Bracket(column.ReferencedColumn));
            }
            string text = "ALTER TABLE " + Parent.QuotedName + " ADD CONSTRAINT " + Bracket(Name)
                + " FOREIGN KEY (" + string.Join(", ", columns) + ") REFERENCES "
                + Bracket(string.IsNullOrEmpty(ReferencedTableSchema) ? Parent.Schema : ReferencedTableSchema) + "." + Bracket(ReferencedTable)
                + " (" + string.Join(", ", referenced) + ")";
            // Only the ON DELETE rule is scripted; SMO's ForeignKey also has an UpdateAction,
            // which is absent here, so ON UPDATE always stays at the server's NO ACTION.
            switch (DeleteAction)
            {
                case ForeignKeyAction.Cascade: text += " ON DELETE CASCADE"; break;
                case ForeignKeyAction.SetNull: text += " ON DELETE SET NULL"; break;
                case ForeignKeyAction.SetDefault: text += " ON DELETE SET DEFAULT"; break;
            }
            using (SqlCommand command = Parent.Database.CreateCommand(text))
                command.ExecuteNonQuery();
        }

        private static string Bracket(string name)
        {
            return "[" + name.Replace("]", "]]") + "]";
        }
    }

    public class ForeignKeyColumn
    {
        public ForeignKeyColumn(ForeignKey foreignKey, string name, string referencedColumn)
        {
            Parent = foreignKey;
            Name = name;
            ReferencedColumn = referencedColumn;
        }

        public ForeignKey Parent { get; private set; }

        public string Name { get; set; }

        public string ReferencedColumn { get; set; }
    }

    public sealed class ForeignKeyColumnCollection : IEnumerable
    {
        private readonly List<ForeignKeyColumn> columns = new List<ForeignKeyColumn>();

        public void Add(ForeignKeyColumn column)
        {
            columns.Add(column);
        }

        public IEnumerator GetEnumerator()
        {
            return columns.GetEnumerator();
        }
    }
}
