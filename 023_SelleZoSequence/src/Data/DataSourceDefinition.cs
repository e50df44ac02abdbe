using System.Threading;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Utility;
using System;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Represents a data source that links external data with Data-Bound Activities.
    /// </summary>
    [Serializable]
    public abstract class DataSourceDefinition : 
        WorkflowElement, 
        IDataSourceDefinition, 
        ICachableDataSourceDefinition
    {
        /// <summary>
        /// The monitor holds delegates and is not serialized; a deserialized instance starts
        /// without one.
        /// </summary>
        [NonSerialized]
        private IDataSourceCacheMonitor cacheMonitor;

        /// <summary>
        /// Raised after a property of the data source has been set (activities keep their data
        /// source settings consistent while it is edited).
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Gets the executor that can be used to execute the queries addressed by this data source.
        /// </summary>
        public abstract IDataSourceExecutor GetExecutor();

        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceDefinition"/> class.
        /// </summary>
        public DataSourceDefinition()
        {
        }

        /// <summary>
        /// Gets a value indicating whether data source error's should be ignored.
        /// </summary>
        public bool IgnoreDataSourceErrors
        {
            get { return Get<bool>("IgnoreDataSourceErrors", false); }
            set { Set("IgnoreDataSourceErrors", value); }
        }

        /// <summary>
        /// Gets or sets the data source name.
        /// </summary>
        public string Name
        {
            get { return Get<string>("Name", string.Empty); }
            set { Set<string>("Name", value); }
        }

        /// <summary>
        /// Leaving the element tree stops the cache monitor and fires its final notification; a
        /// later read creates a fresh monitor if a context exists again.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();

            if (cacheMonitor != null)
            {
                cacheMonitor.Stop();
                cacheMonitor = null;
            }
        }

        IDataSourceCacheMonitor ICachableDataSourceDefinition.CacheMonitor
        {
            get
            {
                // Outside a context no monitor exists and null is returned. Inside one, the
                // monitor is created once on first use, even under concurrent first reads.
                return Context != null ? LazyInitializer.EnsureInitialized<IDataSourceCacheMonitor>(ref cacheMonitor,
                    () => { return new DataSourceCacheMonitor(); }) : null;
            }
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="DataSourceDefinition"/> objects.
    /// </summary>
    [Serializable]
    public class DataSourceDefinitionCollection : WorkflowElementCollection<DataSourceDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DataSourceDefinitionCollection"/> class.
        /// </summary>
        /// <param name="qualifiedName">The qualified name of the collection property.</param>
        /// <param name="owner">The owner of the collection -and the items it contains.</param>
        public DataSourceDefinitionCollection(string qualifiedName, DataModel owner)
            : base(qualifiedName, owner)
        {
        }

        DataSourceDefinitionCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the <see cref="DataSourceDefinition"/> with the specified name.
        /// </summary>
        public DataSourceDefinition this[string name]
        {
            get
            {
                foreach (DataSourceDefinition dataSourceDefinition in this)
                {
                    // Name matching ignores case with ordinal comparison; the first match wins and
                    // null is returned when none is found.
                    if (String.Equals(dataSourceDefinition.Name, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return dataSourceDefinition;
                    }
                }

                return null;
            }
        }
    }

    [Serializable]
    public sealed class DbExternalTableDataSourceDefinition : DbTableDataSourceDefinition
    {
        /// <summary>
        /// Tables of this kind are always reported as not updatable.
        /// </summary>
        public override bool IsUpdatable
        {
            get
            {
                return false;
            }
        }
    }

    public class DbIndexColumn : IDbIndexColumn
    {
        public string Name { get; set; }
        public eColumnOrderType ColumnOrdering { get; set; }
    }

    /// <summary>
    /// Represents the definition of a column belonging to a data source.
    /// </summary>
    [Serializable]
    public class DbTableColumn : IDbDataField
    {
        /// <summary>
        /// Exposed only through IDbDataField.DbFieldId; nothing here assigns it, so derived classes
        /// must set it.
        /// </summary>
        protected string dbId;

        /// <summary>
        /// Gets or sets the name of the db column.
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// Gets or sets the ordinal of the db column.
        /// </summary>
        public int Ordinal { get; set; }

        /// <summary>
        /// Gets or sets the size of the db column.
        /// </summary>
        public int Size { get; set; }

        /// <summary>
        /// Gets or sets the precision of the db column.
        /// </summary>
        public int Precision { get; set; }

        /// <summary>
        /// Gets or sets the scale of the db column.
        /// </summary>
        public int Scale { get; set; }

        /// <summary>
        /// Gets or sets the type of the db column.
        /// </summary>
        public DbType DbType { get; set; }

        /// <summary>
        /// Gets or sets whether the db column is part of the data source key.
        /// </summary>
        public bool IsKey { get; set; }

        public bool IsUnique { get; set; }

        public bool IsLong { get; set; }

        public bool AllowDbNull { get; set; }
        public bool IsAutoIncrement { get; set; }
        public object DefaultValue { get; set; }



        public override string ToString()
        {
            return String.Format("{0}, {1}", ColumnName, this.GetType());
        }


        //IDBDATAFIELD


        string IDbDataField.DbFieldId
        {
            get { return dbId; }
        }

        string IDbDataField.DbFieldName
        {
            get { return ColumnName; }
        }

        DbType IDbDataField.DbFieldType
        {
            get { return DbType; }
        }


        int? IDbDataField.DbFieldSize
        {
            // Size is always returned as a value, so a column never reports a null size through
            // this interface.
            get { return Size; }
        }


        object IDbDataField.DbFieldDefaultValue
        {
            get { return DefaultValue; }
        }


        bool IDbDataField.DbFieldIsNullable
        {
            get { return AllowDbNull; }
        }
    }

    /// <summary>
    /// Represents a collection of <see cref="DbTableColumn"/> objects
    /// </summary>
    [Serializable]
    public class DbTableColumnCollection : IList<DbTableColumn>
    {
        #region Private Variables

        IList<DbTableColumn> columnList;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DbTableColumnCollection"/> class.
        /// </summary>
        public DbTableColumnCollection()
        {
            columnList = new List<DbTableColumn>();
        }

        #endregion

        #region IList<DbTableColumn> Members

        /// <summary>
        /// Determines the index of a specific item in the <see cref="DbTableColumnCollection"/>.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="DbTableColumnCollection"/>.</param>
        /// <returns>
        /// The index of <paramref name="item"/> if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(DbTableColumn item)
        {
            return columnList.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the <see cref="DbTableColumnCollection"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="DbTableColumnCollection"/>.</param>
        public void Insert(int index, DbTableColumn item)
        {
            columnList.Insert(index, item);
        }

        /// <summary>
        /// Removes the <see cref="DbTableColumnCollection"/> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            columnList.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the <see cref="DbTableColumn"/> at the specified index.
        /// </summary>
        public DbTableColumn this[int index]
        {
            get
            {
                return columnList[index];
            }
            set
            {
                columnList[index] = value;
            }
        }

        #endregion

        #region ICollection<DbTableColumn> Members

        /// <summary>
        /// Adds an item to the <see cref="DbTableColumnCollection"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="DbTableColumnCollection"/>.</param>
        public void Add(DbTableColumn item)
        {
            columnList.Add(item);
        }

        /// <summary>
        /// Removes all items from the <see cref="DbTableColumnCollection"/>.
        /// </summary>
        public void Clear()
        {
            columnList.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="DbTableColumnCollection"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="DbTableColumnCollection"/>.</param>
        /// <returns>
        /// True if <paramref name="item"/> is found in the <see cref="DbTableColumnCollection"/>; otherwise, false.
        /// </returns>
        public bool Contains(DbTableColumn item)
        {
            return this.columnList.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the <see cref="DbTableColumnCollection"/> to an System.Array,
        /// starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional System.Array that is the destination of the elements
        /// copied from <see cref="DbTableColumnCollection"/>. The System.Array must have zero-based indexing.
        /// </param>
        /// <param name="arrayIndex">
        /// The zero-based index in array at which copying begins.
        /// </param>
        public void CopyTo(DbTableColumn[] array, int arrayIndex)
        {
            columnList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of items contained in the <see cref="DbTableColumnCollection"/>.
        /// </summary>
        public int Count
        {
            get
            {
                return columnList.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DbTableColumnCollection"/> is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            // After SetReadOnly the inner list becomes a read-only wrapper, and every mutating
            // member then throws NotSupportedException.
            get
            {
                return columnList != null && columnList.IsReadOnly;
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="DbTableColumnCollection"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="DbTableColumnCollection"/>.</param>
        /// <returns>
        /// True if item was successfully removed from the <see cref="DbTableColumnCollection"/>; otherwise, false.
        /// This method also returns false if item is not found.
        /// </returns>
        public bool Remove(DbTableColumn item)
        {
            return this.columnList.Remove(item);
        }

        #endregion

        #region IEnumerable<DbTableColumn> Members

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="DbTableColumnCollection"/>.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the <see cref="DbTableColumnCollection"/>.</returns>
        public IEnumerator<DbTableColumn> GetEnumerator()
        {
            return columnList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return columnList.GetEnumerator();
        }

        #endregion

        #region Special Operators

        /// <summary>
        /// Gets or sets the <see cref="DbTableColumn"/> item with the given column name from the collection.
        /// </summary>
        public DbTableColumn this[string columnName]
        {
            get
            {
                // Name lookups here and below ignore case and take the first match when names
                // repeat.
                DbTableColumn foundItem = this.columnList.FirstOrDefault(c => (string.Compare(c.ColumnName, columnName, true) == 0));

                if (foundItem != null)
                {
                    return foundItem;
                }

                // A missing name throws rather than returning null, unlike the data source lookup
                // by name.
                throw ThrowUtil.IndexOutOfRangeException(string.Format(Rs.ExDbDataTableColumnCollectionIndex, columnName));

            }
            set
            {
                // The cast assumes the inner list is still a List; once SetReadOnly has wrapped
                // it, the cast yields null and this setter fails.
                int foundIndex = (this.columnList as List<DbTableColumn>).FindIndex(c => (string.Compare(c.ColumnName, columnName, true) == 0));
                if (foundIndex != -1)
                {
                    columnList[foundIndex] = value;

                    return;
                }

                throw ThrowUtil.IndexOutOfRangeException(string.Format(Rs.ExDbDataTableColumnCollectionIndex, columnName));
            }
        }

        #endregion

        #region Extra Utility Methods

        /// <summary>
        /// Determines if a column with that name exists in the collection.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        public bool Contains(string columnName)
        {
            return this.columnList.FirstOrDefault(c => (string.Compare(c.ColumnName, columnName, true) == 0)) != null;
        }

        /// <summary>
        /// Removes the <see cref="DbTableColumn"/> item with the given column name from the collection.
        /// </summary>
        /// <param name="columnName">Name of the column.</param>
        public bool Remove(string columnName)
        {
            DbTableColumn foundColumn = this.columnList.FirstOrDefault(c => (string.Compare(c.ColumnName, columnName, true) == 0));
            bool removed = false;
            if (foundColumn != null)
            {
                removed = this.columnList.Remove(foundColumn);
            }

            return removed;

        }

        /// <summary>
        /// Returns -1 when no column matches the name, in the same way as the item overload.
        /// </summary>
        public int IndexOf(string colunmName)
        {
            DbTableColumn foundColumn = this.columnList.FirstOrDefault(c => (string.Compare(c.ColumnName, colunmName, true) == 0));
            if (foundColumn == null)
            {
                return -1;
            }

            return this.columnList.IndexOf(foundColumn);
        }

        #endregion
        /// <summary>
        /// Wrapping is done only once; the check against IsReadOnly keeps a second call from
        /// casting the wrapper back to a List, which would fail.
        /// </summary>
        internal void SetReadOnly()
        {
            if (columnList != null)
            {
                if (!columnList.IsReadOnly)
                {
                    columnList = ((List<DbTableColumn>)columnList).AsReadOnly();
                }
            }
        }
    }



    [Serializable]
    public class DbTableForeignKey
    {
        public DbTableForeignKeyAction DeleteAction { get; set; }
        public DbTableForeignKeyAction UpdateAction { get; set; }
        public string ReferrerColumn { get; set; }
        public string ReferencedColumn { get; set; }
        public string ReferencedTable { get; set; }
        public string ReferencedTableSchema { get; set; }
    }

    [Serializable]
    public class DbTableForeignKeyCollection : IList<DbTableForeignKey>
    {
        #region Private Variables

        IList<DbTableForeignKey> foreignKeys;

        #endregion

        #region Public Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DbTableForeignKeyCollection"/> class.
        /// </summary>
        public DbTableForeignKeyCollection()
        {
            this.foreignKeys = new List<DbTableForeignKey>();
        }

        #endregion

        #region IList<DbTableForeignKey> Members

        /// <summary>
        /// Determines the index of a specific item in the <see cref="DbTableForeignKeyCollection"/>.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="DbTableForeignKeyCollection"/>.</param>
        /// <returns>
        /// The index of <paramref name="item"/> if found in the list; otherwise, -1.
        /// </returns>
        public int IndexOf(DbTableForeignKey item)
        {
            return this.foreignKeys.IndexOf(item);
        }

        /// <summary>
        /// Inserts an item to the <see cref="DbTableForeignKeyCollection"/> at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index at which <paramref name="item"/> should be inserted.</param>
        /// <param name="item">The object to insert into the <see cref="DbTableForeignKeyCollection"/>.</param>
        public void Insert(int index, DbTableForeignKey item)
        {
            this.foreignKeys.Insert(index, item);
        }

        /// <summary>
        /// Removes the <see cref="DbTableForeignKeyCollection"/> item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        public void RemoveAt(int index)
        {
            this.foreignKeys.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the <see cref="DbTableForeignKey"/> at the specified index.
        /// </summary>
        public DbTableForeignKey this[int index]
        {
            get
            {
                return this.foreignKeys[index];
            }
            set
            {
                this.foreignKeys[index] = value;
            }
        }

        #endregion

        #region ICollection<DbTableForeignKey> Members

        /// <summary>
        /// Adds an item to the <see cref="DbTableForeignKeyCollection"/>.
        /// </summary>
        /// <param name="item">The object to add to the <see cref="DbTableForeignKeyCollection"/>.</param>
        public void Add(DbTableForeignKey item)
        {
            this.foreignKeys.Add(item);
        }

        /// <summary>
        /// Removes all items from the <see cref="DbTableForeignKeyCollection"/>.
        /// </summary>
        public void Clear()
        {
            this.foreignKeys.Clear();
        }

        /// <summary>
        /// Determines whether the <see cref="DbTableForeignKeyCollection"/> contains a specific value.
        /// </summary>
        /// <param name="item">The object to locate in the <see cref="DbTableForeignKeyCollection"/>.</param>
        /// <returns>
        /// True if <paramref name="item"/> is found in the <see cref="DbTableForeignKeyCollection"/>; otherwise, false.
        /// </returns>
        public bool Contains(DbTableForeignKey item)
        {
            return this.foreignKeys.Contains(item);
        }

        /// <summary>
        /// Copies the elements of the <see cref="DbTableForeignKeyCollection"/> to an System.Array,
        /// starting at a particular System.Array index.
        /// </summary>
        /// <param name="array">
        /// The one-dimensional System.Array that is the destination of the elements
        /// copied from <see cref="DbTableForeignKeyCollection"/>. The System.Array must have zero-based indexing.
        /// </param>
        /// <param name="arrayIndex">
        /// The zero-based index in array at which copying begins.
        /// </param>
        public void CopyTo(DbTableForeignKey[] array, int arrayIndex)
        {
            this.foreignKeys.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of items contained in the <see cref="DbTableForeignKeyCollection"/>.
        /// </summary>
        public int Count
        {
            get
            {
                return this.foreignKeys.Count;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="DbTableForeignKeyCollection"/> is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // This works like the column collection: read-only only after SetReadOnly has
                // wrapped the list.
                return this.foreignKeys != null && this.foreignKeys.IsReadOnly;
            }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the <see cref="DbTableForeignKeyCollection"/>.
        /// </summary>
        /// <param name="item">The object to remove from the <see cref="DbTableForeignKeyCollection"/>.</param>
        /// <returns>
        /// True if item was successfully removed from the <see cref="DbTableForeignKeyCollection"/>; otherwise, false.
        /// This method also returns false if item is not found.
        /// </returns>
        public bool Remove(DbTableForeignKey item)
        {
            return this.foreignKeys.Remove(item);
        }

        #endregion

        #region IEnumerable<DbTableForeignKey> Members

        /// <summary>
        /// Returns an enumerator that iterates through the <see cref="DbTableForeignKeyCollection"/>.
        /// </summary>
        /// <returns>An enumerator that can be used to iterate through the <see cref="DbTableForeignKeyCollection"/>.</returns>
        public IEnumerator<DbTableForeignKey> GetEnumerator()
        {
            return this.foreignKeys.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.foreignKeys.GetEnumerator();
        }

        #endregion

        /// <summary>
        /// The cast to List is valid only because the constructor always creates a List and this
        /// method is the only one that replaces it.
        /// </summary>
        internal void SetReadOnly()
        {
            if (foreignKeys != null)
            {
                if (!foreignKeys.IsReadOnly)
                {
                    foreignKeys = ((List<DbTableForeignKey>)foreignKeys).AsReadOnly();
                }
            }
        }
    }

    public abstract class DbTableManagerFactory
    {
        /// <summary>
        /// Provider invariant names map to factories from a separate assembly, loaded by reflection
        /// so this assembly has no compile-time reference to it.
        /// </summary>
        static Dictionary<string, DbTableManagerFactory> factories;

        static DbTableManagerFactory()
        {
            factories = new Dictionary<string, DbTableManagerFactory>();

            factories.Add("System.Data.SqlClient", CreateFactory("SelleZo.Sequence.Data.Sql.SqlDbTableManagerFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
            factories.Add("System.Data.OracleClient", CreateFactory("SelleZo.Sequence.Data.Oracle.OracleDbTableManagerFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
            factories.Add("System.Data.OleDb", CreateFactory("SelleZo.Sequence.Data.OleDb.OleDbDbTableManagerFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
            factories.Add("System.Data.Odbc", CreateFactory("SelleZo.Sequence.Data.Odbc.OdbcDbTableManagerFactory, SelleZo.Sequence.Data, Version=8.0.0.0, Culture=neutral, PublicKeyToken=0a1a1b90c1c5dca1"));
        }

        public static DbTableManager CreateDataTableManager(IDbDataTable definition)
        {
            // An unregistered provider name throws KeyNotFoundException.
            return factories[definition.ConnectionDefinition.Provider].Create(definition);
        }

        private static DbTableManagerFactory CreateFactory(string typeName)
        {
            // Type.GetType returns null when the assembly or type cannot be loaded, and the next
            // call then throws inside the static constructor, which makes the whole type unusable.
            Type t = Type.GetType(typeName);

            // Each factory type must expose a static property named Instance, public or not,
            // declared on that type itself.
            return (DbTableManagerFactory)t.GetProperty("Instance",
                System.Reflection.BindingFlags.DeclaredOnly |
                System.Reflection.BindingFlags.Public |
                System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.Static).GetValue(null, null);
        }

        public abstract DbTableManager Create(IDbDataTable definition);
    }

    [Serializable]
    public class DbTableSchema
    {
        bool isView;
        DbTableColumnCollection columns = new DbTableColumnCollection();
        DbTableColumnCollection primaryKeyColumns = new DbTableColumnCollection();
        DbTableForeignKeyCollection foreignKeys = new DbTableForeignKeyCollection();

        internal DbTableSchema()
        {
            this.isView = false;
        }

        public DbTableColumnCollection Columns
        {
            get { return columns; }
        }

        public DbTableColumnCollection PrimaryKeyColumns
        {
            get { return primaryKeyColumns; }
        }

        public DbTableForeignKeyCollection ForeignKeys
        {
            get { return foreignKeys; }
        }

        internal bool IsView
        {
            get { return this.isView; }
            set { this.isView = value; }
        }

        internal void AddColumn(DbTableColumn column)
        {
            columns.Add(column);
        }

        internal void AddPrimaryKeyColumn(DbTableColumn primaryKeyColumn)
        {
            primaryKeyColumns.Add(primaryKeyColumn);
        }

        internal void AddForeignKey(DbTableForeignKey foreignKey)
        {
            foreignKeys.Add(foreignKey);
        }

        /// <summary>
        /// This freezes all three lists together; the schema's internal Add methods throw once it
        /// has run.
        /// </summary>
        internal void SetReadOnly()
        {
            Columns.SetReadOnly();
            ForeignKeys.SetReadOnly();
            PrimaryKeyColumns.SetReadOnly();
        }
    }
}
