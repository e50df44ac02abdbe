/*
 * Brings a table's indexes, read and written through SQL Server Management Objects, in line with a
 * set of index definitions. ManageIndexes enforces the name prefix rule and converts the table's
 * current SMO indexes into definitions with Convert. It then asks DetermineIndexingChanges which
 * indexes to create, re-create or delete, and applies those lists through CreateIndex and
 * DropIfExists. CreateIndex validates a definition first, then turns it into an SMO index with key
 * columns, include columns, key type, filter and compression. The typed enumerators wrap SMO's
 * non-generic collections so LINQ can run over them.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Microsoft.SqlServer.Management.Smo;

namespace SelleZo.Sequence.Data.Sql
{
    using SelleZo.Sequence.Data.Indexes;
    using SmoIndex = Microsoft.SqlServer.Management.Smo.Index;

    internal class SqlDbTableIndexManager : DbTableIndexManager
    {
        #region Create Index

        /// <summary>
        /// Adds the built index to table.Indexes; nothing in this method calls Create or Alter on
        /// the index or the table. A name already present in the table's index collection throws
        /// instead of being replaced.
        /// </summary>
        internal void CreateIndex(Table table, IDbTableIndex indexDefinition)
        {
            ValidateIndex(indexDefinition);

            //check if index already exists
            if (table.Indexes[indexDefinition.Name] != null)
            {
                throw new Exception("Unable to create index. Index already exists with that name on the table object. Table name " + table.Name + ", Index name " + indexDefinition.Name);
            }

            var index = new SmoIndex(table, indexDefinition.Name);
            index.IsClustered = indexDefinition.IsClustered;

            foreach (IDbIndexColumn col in indexDefinition.Columns)
            {
                index.IndexedColumns.Add(new IndexedColumn(index, col.Name, col.ColumnOrdering.IsDescending()));
            }

            if (indexDefinition.IncludeColumns != null)
            {
                foreach (string colName in indexDefinition.IncludeColumns)
                {
                    IndexedColumn include = new IndexedColumn(index, colName);
                    include.IsIncluded = true;
                    index.IndexedColumns.Add(include);
                }
            }

            // The primary key takes precedence: a definition with both IsPrimaryKey and IsUnique
            // yields DriPrimaryKey, and one with neither yields a plain index.
            index.IndexKeyType = indexDefinition.IsPrimaryKey ? IndexKeyType.DriPrimaryKey : (indexDefinition.IsUnique ? IndexKeyType.DriUniqueKey : IndexKeyType.None);

            if(!string.IsNullOrWhiteSpace(indexDefinition.FilterDefinition))
            {
                index.FilterDefinition = indexDefinition.FilterDefinition;
            }

            //set compression the naive way, cant find something more elegant
            var compression = ((IDbTableIndexCompression)indexDefinition).CompressionType;

            // The definition must also implement IDbTableIndexCompression, or the cast above
            // throws. A non-None compression is applied to partition number 1 only, by casting the
            // enum value, so CompressionType values must match DataCompressionType numerically.
            if(compression != CompressionType.None)
            {
                index.PhysicalPartitions.Add(new PhysicalPartition(index, 1, (DataCompressionType)compression));
            }

            table.Indexes.Add(index);
        }

        /// <summary>
        /// Checks run in this order, and the first failure throws: missing or empty columns, blank
        /// name, duplicate key column names, overlap between key and include columns, duplicate
        /// include names, and a unique index with include columns. Name comparisons use default
        /// string equality, so Id and ID count as different columns.
        /// </summary>
        private void ValidateIndex(IDbTableIndex indexDefinition)
        {
            if(indexDefinition?.Columns == null || indexDefinition.Columns.Count == 0)
            {
                throw new ArgumentNullException(indexDefinition?.Name + " index's Columns property is null/empty. Cannot create an index with no columns");
            }

            if (string.IsNullOrWhiteSpace(indexDefinition.Name))
            {
                throw new ArgumentNullException(indexDefinition.Name + " index's name is null or empty or whitespace");
            }

            if(indexDefinition.Columns.Count != indexDefinition.Columns.Select(col => col.Name).Distinct().Count())
            {
                throw new Exception("Columns in the index " + indexDefinition.Name + "'s column collection are duplicated. Unable to create index");
            }

            if(indexDefinition.IncludeColumns != null)
            {
                if(indexDefinition.Columns.Select(col => col.Name).Intersect(indexDefinition.IncludeColumns).Any())
                {
                    throw new Exception("Cannot create index " + indexDefinition.Name + ". Some columns are both in the index and the include columns");
                }

                if (indexDefinition.IncludeColumns.Count != indexDefinition.IncludeColumns.Distinct().Count())
                {
                    throw new Exception("Columns in the index " + indexDefinition.Name + "'s include column collection are duplicated. Unable to create index");
                }

                // An empty include list passes even for a unique index; only a non-empty one is
                // rejected.
                if (indexDefinition.IncludeColumns.Count > 0 && indexDefinition.IsUnique)
                {
                    throw new Exception("It is not possible to create index " + indexDefinition.Name + " as a unique index because it also has include columns, and sql server limits this");
                }
            }
        }

        #endregion

        #region Expose enumerable collections as IEnumerable


        private bool AreIndexesSameDefinition(SmoIndex indexInDb, IDbTableIndex indexDefinition)
        {
            return Convert(indexInDb).IsIndexSameDefinition(indexDefinition);
        }

        /// <summary>
        /// Reads back only the name, clustering, uniqueness and columns. A primary-key index
        /// converts with IsUnique false, and its filter, compression and IsPrimaryKey are not read.
        /// </summary>
        public static IDbTableIndex Convert(SmoIndex index)
        {
            var ret = new DbTableIndex()
            {
                IsClustered = index.IsClustered,
                IsUnique = index.IndexKeyType == IndexKeyType.DriUniqueKey,
                Name = index.Name
            };

            foreach (IndexedColumn col in GetTypedEnumerator(index.IndexedColumns))
            {
                try
                {
                    // If SMO can't supply IsIncluded, the catch below treats the column as a key
                    // column.
                    if (col.IsIncluded)
                    {
                        ret.IncludeColumns.Add(col.Name);
                    }
                    else
                    {
                        ret.Columns.Add(Convert(col));
                    }
                }
                catch (Microsoft.SqlServer.Management.Smo.PropertyNotSetException)
                {
                    ret.Columns.Add(Convert(col));
                }
            }

            return ret;
        }

        private static IDbIndexColumn Convert(IndexedColumn indexedColumn)
        {
            var order = eColumnOrderType.Ascending;

            try
            {
                order = indexedColumn.Descending ? eColumnOrderType.Descending : eColumnOrderType.Ascending;

            }
            catch (Microsoft.SqlServer.Management.Smo.PropertyNotSetException)
            { /* There might be a property not set exception but in reality it will just default to ASC anyway */ }
            
            return new DbIndexColumn()
            {
                Name = indexedColumn.Name,
                ColumnOrdering = order
            };
        }

        /// <summary>
        /// Lazy iterators that cast each element of SMO's non-generic collections, so LINQ
        /// operators such as Select can run over them.
        /// </summary>
        public static IEnumerable<SmoIndex> GetTypedEnumerator(IndexCollection indexCollection)
        {
            foreach (SmoIndex t in indexCollection)
            {
                yield return t;
            }
        }

        public static IEnumerable<IndexedColumn> GetTypedEnumerator(IndexedColumnCollection indexedColumns)
        {
            foreach (IndexedColumn t in indexedColumns)
            {
                yield return t;
            }
        }

        #endregion
        /// <summary>
        /// Returns true when any index was created, re-created or deleted. Every definition name
        /// must begin with UIDX_ unless the table name starts with USL. A null definition set skips
        /// that check and is treated as an empty list.
        /// </summary>
        internal bool ManageIndexes(Table table, IEnumerable<IDbTableIndex> indexDefinitions)
        {
            if (indexDefinitions != null)
            {
                if (!table.Name.StartsWith("USL"))
                    if (indexDefinitions.Any(x => !x.Name.StartsWith("UIDX_")))
                    {
                        throw new Exception("Not all indexes in the index definition begin with the prefix UIDX_");
                    }
            }

            if(indexDefinitions == null)
            {
                indexDefinitions = new List<IDbTableIndex>();
            }

            // Lazy query: SMO indexes are converted only when DetermineIndexingChanges enumerates
            // it.
            var existingIndexesInDb = GetTypedEnumerator(table.Indexes).Select(x => Convert(x));

            List<IDbTableIndex> indexesToCreate, indexesToReCreate, indexesToDelete;

            DetermineIndexingChanges(existingIndexesInDb, indexDefinitions, out indexesToCreate, out indexesToReCreate, out indexesToDelete);

            // Changes are applied in this order: new indexes, then drops, then drop-and-create for
            // changed ones, with each drop coming before the CreateIndex for the same name.
            if(indexesToCreate != null)
            {
                indexesToCreate.ForEach(dbTableIndex => this.CreateIndex(table, dbTableIndex));
            }

            if(indexesToDelete != null)
            {
                indexesToDelete.ForEach(dbTableIndex => table.Indexes[dbTableIndex.Name].DropIfExists());
            }

            if(indexesToReCreate != null)
            {
                indexesToReCreate.ForEach(dbTableIndex =>
                {
                    table.Indexes[dbTableIndex.Name].DropIfExists();
                    this.CreateIndex(table, dbTableIndex);
                });
            }

            return (indexesToCreate != null && indexesToCreate.Any()) || (indexesToReCreate != null && indexesToReCreate.Any()) || (indexesToDelete != null && indexesToDelete.Any());
        }
    }
}
