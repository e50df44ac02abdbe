/*
 * Supplies fixed nonclustered, non-unique index definitions for entity tables, chosen by how the
 * table name ends, and falls back to the base indexes for any other table. Each definition is a
 * DbTableIndexInternal, which sets a compression value through reflection before the object
 * initializer assigns the name and columns. HotOperationSolutionPersistenceManagerProvider creates
 * these managers, so each table it persists gets these definitions.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Security.Principal;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Data.Indexes;

namespace SelleZo.Sequence.HotOperations
{
    /// <summary>
    /// Adds only index definitions; both constructors pass their arguments to the base manager
    /// unchanged.
    /// </summary>
    internal class HotOperationSolutionPersistenceManager : EntityDataModelPersistenceManager
    {
        public HotOperationSolutionPersistenceManager(SelleZo.Sequence.Data.Modeling.EntityQuery query, DbTableDataSourceDefinition dataSource)
            : base(query, dataSource)
        {
        }

        public HotOperationSolutionPersistenceManager(SelleZo.Sequence.Data.Modeling.EntityQuery query, DbTableDataSourceDefinition dataSource, IPersistenceManagerOptions options)
            : base(query, dataSource, options)
        {
        }

        protected override IEnumerable<IDbTableIndex> GetTableIndexes()
        {
            // Holds the full table name, not just its suffix. Each index name is "IX_" plus the
            // table name plus a column part, so table "Sol_Tasks" gets
            // "IX_Sol_Tasks_fldMasterIWfId_fldException".
            string tableSuffix = base.DataSource.TableName;
            // Tables ending in "_Tasks" get five indexes. The first is filtered to rows with
            // fldCompletedAt null and fldFetchedById 0, and the third to rows with fldCompletedAt
            // set. The included columns are stored in the index so matching queries can read them
            // from it. "_AllocatedTasks" ends in "dTasks", not "_Tasks", so those tables fall
            // through to the next check.
            if (tableSuffix.EndsWith("_Tasks"))
                return new List<SelleZo.Sequence.Data.Indexes.IDbTableIndex>
                {
                     new DbTableIndexInternal(1) {IsClustered = false, Name = "IX_" + tableSuffix + "_fldCompletedAt_fldFetchedById_fldIActId_fldTActGuid_OpenedNotFetched", IsUnique = false, Columns = new List<SelleZo.Sequence.Data.IDbIndexColumn>(){ new DbIndexColumn { Name="fldCompletedAt", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldFetchedById", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldIActId", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldTActGuid", ColumnOrdering = eColumnOrderType.Ascending}}, IncludeColumns = new List<string>(){ "fldMasterIWfId", "fldPriority", "fldDueDate", "fldEffort", "fldSubject", "fldCreatedAt" }, FilterDefinition="[fldCompletedAt] IS NULL AND [fldFetchedById]=0" },
                     new DbTableIndexInternal(1) {IsClustered = false, Name = "IX_" + tableSuffix + "_fldCompletedAt_fldFetchedById_fldTActGuid_fldIActId", IsUnique = false, Columns = new List<SelleZo.Sequence.Data.IDbIndexColumn>(){ new DbIndexColumn { Name="fldCompletedAt", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldFetchedById", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldTActGuid", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldIActId", ColumnOrdering = eColumnOrderType.Ascending}}, IncludeColumns = new List<string>(){ "fldMasterIWfId","fldPriority", "fldDueDate", "fldEffort", "fldSubject", "fldCreatedAt" } },
                     new DbTableIndexInternal(1) {IsClustered = false, Name = "IX_" + tableSuffix + "_fldCompletedAt_fldIActId_fldTActGuid_Closed", IsUnique = false, Columns = new List<SelleZo.Sequence.Data.IDbIndexColumn>(){ new DbIndexColumn { Name="fldCompletedAt", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldIActId", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldTActGuid", ColumnOrdering = eColumnOrderType.Ascending}}, IncludeColumns = new List<string>(){ "fldMasterIWfId","fldPriority", "fldDueDate", "fldEffort", "fldSubject", "fldCreatedAt","fldFetchedById" } , FilterDefinition="[fldCompletedAt] IS NOT NULL"},
                     new DbTableIndexInternal(1) {IsClustered = false, Name = "IX_" + tableSuffix + "_fldMasterIWfId_fldException", IsUnique = false, Columns = new List<SelleZo.Sequence.Data.IDbIndexColumn>(){ new DbIndexColumn { Name="fldMasterIWfId", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldException", ColumnOrdering = eColumnOrderType.Ascending}}, IncludeColumns = new List<string>(){ "fldIActId"} },
                     new DbTableIndexInternal(1) {IsClustered = false, Name = "IX_" + tableSuffix + "_fldTActGuid_fldCompletedAt_fldFetchedById_fldStatus", IsUnique = false, Columns = new List<SelleZo.Sequence.Data.IDbIndexColumn>(){ new DbIndexColumn { Name="fldTActGuid", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldCompletedAt", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldFetchedById", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldStatus", ColumnOrdering = eColumnOrderType.Ascending}}, IncludeColumns = new List<string>(){ "fldMasterIWfId", "fldPriority", "fldDueDate", "fldEffort", "fldSubject", "fldCreatedAt" } }
                };

            // Allocated-task tables get one index on fldException, fldIActId and fldGroupId and
            // another on fldMasterIWfId, with no filter and no included columns.
            if (base.DataSource.TableName.EndsWith("_AllocatedTasks"))
                return new List<SelleZo.Sequence.Data.Indexes.IDbTableIndex>
                {
                    new DbTableIndexInternal(1) { IsClustered = false, Name = "IX_" + tableSuffix + "_fldException_fldIActId_fldGroupId", IsUnique = false, Columns = new List<IDbIndexColumn>() { new DbIndexColumn { Name="fldException", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldIActId", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldGroupId", ColumnOrdering = eColumnOrderType.Ascending}  } },
                    new DbTableIndexInternal(1) { IsClustered = false, Name = "IX_" + tableSuffix + "_fldMasterIWfId", IsUnique = false, Columns = new List<IDbIndexColumn>() { new DbIndexColumn { Name="fldMasterIWfId", ColumnOrdering = eColumnOrderType.Ascending} } }
                };

            // Allocated-case tables get a single index on fldGroupId followed by fldMasterIWfId.
            if (base.DataSource.TableName.EndsWith("_AllocatedCases"))
                return new List<SelleZo.Sequence.Data.Indexes.IDbTableIndex>
                {
                    new DbTableIndexInternal(1) { IsClustered = false, Name = "IX_" + tableSuffix + "_fldGroupId_fldMasterIWfId", IsUnique = false, Columns = new List<IDbIndexColumn>() { new DbIndexColumn { Name="fldGroupId", ColumnOrdering = eColumnOrderType.Ascending}, new DbIndexColumn { Name="fldMasterIWfId", ColumnOrdering = eColumnOrderType.Ascending} } }
                };

            // Any other table name keeps whatever indexes the base manager defines.
            return base.GetTableIndexes();
        }

    }

    /// <summary>
    /// Index definition that sets its compression value at construction; every index above passes
    /// 1.
    /// </summary>
    class DbTableIndexInternal : DbTableIndex
    {
        public DbTableIndexInternal(int compressionType)
        {
            // Looks up a non-public instance property named "CompressionType" on the runtime type;
            // the binding flags leave public properties out.
            var compressionTProperty = GetType().GetProperty("CompressionType", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic |
                System.Reflection.BindingFlags.SetProperty);

            // If no such property is found, the value is silently not set and the base default
            // stays in place, with no error raised.
            if (compressionTProperty != null)
                compressionTProperty.SetValue(this, compressionType);
        }
    }
}
