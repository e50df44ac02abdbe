/*
 * Works out which managed indexes to create, update or delete by comparing a table's current
 * indexes with a wanted set. Only existing indexes whose names start with IndexNamePrefix count as
 * managed; any others are left out of all three lists. The two comparers are created lazily on
 * first use and reused across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Data.Indexes
{
    public class DbTableIndexManager
    {
        /// <summary>
        /// Prefix that marks an index as managed; the table data source builds its key index name
        /// from this prefix.
        /// </summary>
        public const string IndexNamePrefix = "UIDX_";

        DbIndexNameComparer dbIndexNameComparer;
        protected DbIndexNameAndDefinitionComparer dbIndexNameAndDefinitionComparer;

        internal DbIndexNameComparer DbIndexNameComparer
        {
            get
            {
                if (dbIndexNameComparer == null)
                {
                    dbIndexNameComparer = new DbIndexNameComparer();
                }
                return dbIndexNameComparer;
            }
        }

        internal DbIndexNameAndDefinitionComparer DbIndexNameAndDefinitionComparer
        {
            get
            {
                if (dbIndexNameAndDefinitionComparer == null)
                {
                    dbIndexNameAndDefinitionComparer = new DbIndexNameAndDefinitionComparer();
                }
                return dbIndexNameAndDefinitionComparer;
            }
        }

        protected internal virtual void DetermineIndexingChanges(IEnumerable<IDbTableIndex> tableIndexes, IEnumerable<IDbTableIndex> newIndexesDefinition, out List<IDbTableIndex> indexesToCreate, out List<IDbTableIndex> indexesToUpdate, out List<IDbTableIndex> indexesToDelete)
        {
            if (newIndexesDefinition == null)
            {
                throw new ArgumentNullException(nameof(newIndexesDefinition));
            }
            if (tableIndexes == null)
            {
                throw new ArgumentNullException(nameof(tableIndexes));
            }

            // Rejects a wanted set in which one index is contained in another, naming both indexes
            // in the exception.
            newIndexesDefinition.ForEach(i => { string containtedIn; if (i.IsIndexContainedInOneOf(newIndexesDefinition.Where(j => j != i), out containtedIn)) { throw new Exception("index " + i.Name + " is contained in index " + containtedIn); } });

            // A table can hold at most one clustered index, so more than one in the wanted set is
            // refused.
            if (newIndexesDefinition.Where(x => x.IsClustered).Count() > 1)
            {
                throw new ArgumentException($"in the {newIndexesDefinition} there is more than one clustered index");
            }

            // Unprefixed indexes are dropped here, so they never appear in indexesToDelete.
            tableIndexes = tableIndexes.Where(x => x.Name.StartsWith(IndexNamePrefix)).ToList();

            indexesToCreate = newIndexesDefinition.Except(tableIndexes, DbIndexNameComparer).ToList();
            indexesToDelete = tableIndexes.Except(newIndexesDefinition, DbIndexNameComparer).ToList();
            // Names present on both sides whose full definition differs. Example: existing UIDX_A
            // and UIDX_B, wanted UIDX_B with different columns plus UIDX_C, gives create C, delete
            // A and update B. Except and Intersect return distinct items, so duplicate names
            // collapse into one entry.
            indexesToUpdate = newIndexesDefinition.Intersect(tableIndexes, DbIndexNameComparer).Except(newIndexesDefinition.Intersect(tableIndexes, DbIndexNameAndDefinitionComparer)).ToList();
        }
    }
}
