/*
 * Decides whether the table data sources of one activity instance, fixed at construction, may have
 * their rows deleted. IsValidForDelete accepts a table only when IsExternalDataSource finds it
 * internal and IsSharedDataSource finds no in-scope use of the same table that still has matching
 * rows. The shared check walks InstanceScope, asks GetApplicableTableDataSources for each scoped
 * instance's internal tables, and queries row counts through the two DataSourceContains methods.
 * Data source lists and row answers are cached on the object. The database is queried at most once
 * per table name for each key kind, however many tables one instance checks.
 */
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;

using SelleZo.Sequence.Data;
using SelleZo.Utility;
using SelleZo.Sequence.Expressions.Built_in;
using SelleZo.Sequence.Expressions.Compilation;

using System.Collections;

namespace SelleZo.Sequence.Activities
{
    internal sealed class DataBoundActivityInstanceDeleteState
    {
        #region Fields

        /// <summary>
        /// The instance being judged for deletion; its workflow instance Id and master workflow
        /// instance Id drive every key check and row query.
        /// </summary>
        private ActivityInstance activityInstance;
        /// <summary>
        /// Maps each scoped activity instance to its filtered table data source list; created on
        /// first use.
        /// </summary>
        private Hashtable applicableDataSourcesCache;
        /// <summary>
        /// Row-existence answers keyed by TableFullName, compared ignoring case to match the table
        /// name test in IsSharedDataSource.
        /// </summary>
        private Dictionary<string, bool> workflowInstanceDataExistsCache;
        private Dictionary<string, bool> masterWorkflowInstanceDataExistsCache;
        /// <summary>
        /// Stays null until InstanceScope builds it, unless the second constructor supplies it.
        /// </summary>
        private IList<ActivityInstance> instanceScope;

        #endregion

        #region Constructors

        internal DataBoundActivityInstanceDeleteState(ActivityInstance activityInstance)
        {
            this.activityInstance = activityInstance;
        }

        /// <summary>
        /// A supplied scope must hold only instances whose Activity is a DataBoundActivity, because
        /// GetApplicableTableDataSources casts to that type.
        /// </summary>
        internal DataBoundActivityInstanceDeleteState(ActivityInstance activityInstance, IList<ActivityInstance> scope)
            : this(activityInstance)
        {
            instanceScope = scope;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Built once from the same workflow instance: every DataBoundActivity instance whose Id is
        /// no greater than the deleting instance's Id, so the deleting instance itself is included.
        /// Example: data-bound instances 5, 8 and 12 with deleting instance 8 give a scope of 5 and
        /// 8.
        /// </summary>
        private IList<ActivityInstance> InstanceScope
        {
            get
            {
                if (instanceScope == null)
                {
                    var list = new List<ActivityInstance>();

                    long cid = activityInstance.Id;
                    foreach (ActivityInstance instance in activityInstance.WorkflowInstance.ActivityInstances.UnsafeGetItems())
                    {
                        if (instance.Activity is DataBoundActivity && instance.Id <= cid)
                            list.Add(instance);
                    }

                    instanceScope = list;
                }

                return instanceScope;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A null table yields false before either check runs, so the other methods may assume a
        /// non-null table.
        /// </summary>
        internal bool IsValidForDelete(SelleZo.Sequence.Data.DbTableDataSourceDefinition table)
        {
            return table != null && !IsExternalDataSource(table) && !IsSharedDataSource(table);
        }

        /// <summary>
        /// A table on a non-default connection returns true here, so it is treated as
        /// external.
        /// </summary>
        internal bool IsExternalDataSource(SelleZo.Sequence.Data.DbTableDataSourceDefinition table)
        {
            if (!table.UseDefaultConnection)
                return true;

            // A table counts as internal only on the default connection with every key among the
            // four system fields, and not when it is keyed by fldMasterIWfId while the workflow
            // instance is not its own master. Example: keys {fldIWfId} give false; keys
            // {fldMasterIWfId} on an instance whose master Id differs give true; no keys give
            // true, since AllDataKeysAreSystem rejects an empty list.
            if (AllDataKeysAreSystem(table) && !(HasMasterWorkflowInstanceDataKey(table) && activityInstance.WorkflowInstanceId != activityInstance.WorkflowInstance.MasterWorkflowInstanceId))
                return false;

            return true;
        }

        internal bool IsSharedDataSource(SelleZo.Sequence.Data.DbTableDataSourceDefinition table)
        {
            // Returns at the first same-named table, matched ignoring case, that still holds rows
            // for this workflow instance or its master.
            foreach (ActivityInstance instance in InstanceScope)
            {
                IList<Data.DbTableDataSourceDefinition> dataSources = GetApplicableTableDataSources(instance);
                foreach (SelleZo.Sequence.Data.DbTableDataSourceDefinition ds in dataSources)
                {
                    if (String.Compare(table.TableFullName, ds.TableFullName, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // The key test accepts either side's key fields, but the row query always
                        // runs against the scoped data source ds.
                        if ((HasWorkflowInstanceDataKey(table) || HasWorkflowInstanceDataKey(ds)) && DataSourceContainsWorkflowInstanceData(ds))
                            return true;

                        // Master rows count as sharing only when the deleting instance's workflow
                        // instance is its own master.
                        if (activityInstance.WorkflowInstanceId == activityInstance.WorkflowInstance.MasterWorkflowInstanceId)
                        {
                            if ((HasMasterWorkflowInstanceDataKey(table) || HasMasterWorkflowInstanceDataKey(ds)) && DataSourceContainsMasterWorkflowInstanceData(ds))
                                return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// The parameter shadows the field, so the cache key and the cast use the scoped instance,
        /// while IsExternalDataSource still judges against the field's deleting instance.
        /// </summary>
        private List<SelleZo.Sequence.Data.DbTableDataSourceDefinition> GetApplicableTableDataSources(ActivityInstance activityInstance)
        {
            List<SelleZo.Sequence.Data.DbTableDataSourceDefinition> dataSources = null;

            if (applicableDataSourcesCache == null)
                applicableDataSourcesCache = new Hashtable();
            else
                dataSources = applicableDataSourcesCache[activityInstance] as List<SelleZo.Sequence.Data.DbTableDataSourceDefinition>;

            // An empty list is not null, so an instance with no applicable tables is cached too
            // and not enumerated again.
            if (dataSources == null)
            {
                dataSources = new List<SelleZo.Sequence.Data.DbTableDataSourceDefinition>();

                foreach (SelleZo.Sequence.Data.DbDataSourceDefinition dataSource in ((DataBoundActivity)activityInstance.Activity).EnumerateDataSources())
                {
                    // Non-table data sources are dropped, and external tables are filtered out
                    // below.
                    SelleZo.Sequence.Data.DbTableDataSourceDefinition ds = dataSource as SelleZo.Sequence.Data.DbTableDataSourceDefinition;
                    if (ds != null && !IsExternalDataSource(ds))
                        dataSources.Add(ds);
                }

                applicableDataSourcesCache[activityInstance] = dataSources;
            }

            return dataSources;
        }

        /// <summary>
        /// Null or empty key lists return false, which makes such tables external in
        /// IsExternalDataSource.
        /// </summary>
        private static bool AllDataKeysAreSystem(SelleZo.Sequence.Data.DbTableDataSourceDefinition ds)
        {
            if (ds.KeyFields == null || ds.KeyFields.Length == 0)
                return false;

            foreach (string field in ds.KeyFields)
            {
                if (String.Compare(field, "fldAIId", StringComparison.OrdinalIgnoreCase) != 0
                    && String.Compare(field, "fldIActId", StringComparison.OrdinalIgnoreCase) != 0
                    && String.Compare(field, "fldIWfId", StringComparison.OrdinalIgnoreCase) != 0
                    && String.Compare(field, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase) != 0)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Key names compare ordinally ignoring case, so any casing of fldIWfId matches.
        /// </summary>
        private static bool HasWorkflowInstanceDataKey(SelleZo.Sequence.Data.DbTableDataSourceDefinition ds)
        {
            if (ds.KeyFields != null)
            {
                foreach (string key in ds.KeyFields)
                {
                    if (String.Compare(key, "fldIWfId", StringComparison.OrdinalIgnoreCase) == 0)
                        return true;
                }
            }

            return false;
        }

        private static bool HasMasterWorkflowInstanceDataKey(SelleZo.Sequence.Data.DbTableDataSourceDefinition ds)
        {
            if (ds.KeyFields != null)
            {
                foreach (string key in ds.KeyFields)
                {
                    if (String.Compare(key, "fldMasterIWfId", StringComparison.OrdinalIgnoreCase) == 0)
                        return true;
                }
            }

            return false;
        }

        private bool DataSourceContainsWorkflowInstanceData(SelleZo.Sequence.Data.DbTableDataSourceDefinition ds)
        {
            if (workflowInstanceDataExistsCache == null)
                workflowInstanceDataExistsCache = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            bool exists;
            if (!workflowInstanceDataExistsCache.TryGetValue(ds.TableFullName, out exists))
            {
                // The executor is asked to read without locking when it supports
                // IDbDataSourceExecutorEx; the only answer kept is whether any row has fldIWfId
                // equal to the deleting instance's workflow instance Id.
                var executor = ds.GetExecutor() as IDbTableDataSourceExecutor;
                var exx = executor as IDbDataSourceExecutorEx;
                if (exx != null)
                    exx.UseNoLock = true;
                exists = executor.GetNumberOfRows(new DataKey("fldIWfId", activityInstance.WorkflowInstanceId).ToDictionary()) > 0;
                workflowInstanceDataExistsCache[ds.TableFullName] = exists;
            }

            return exists;
        }

        /// <summary>
        /// Same pattern as DataSourceContainsWorkflowInstanceData, but the filter is fldMasterIWfId
        /// equal to the master workflow instance Id, and the cache is kept separately.
        /// </summary>
        private bool DataSourceContainsMasterWorkflowInstanceData(SelleZo.Sequence.Data.DbTableDataSourceDefinition ds)
        {
            if (masterWorkflowInstanceDataExistsCache == null)
                masterWorkflowInstanceDataExistsCache = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

            bool exists;
            if (!masterWorkflowInstanceDataExistsCache.TryGetValue(ds.TableFullName, out exists))
            {
                var executor = ds.GetExecutor() as IDbTableDataSourceExecutor;
                var exx = executor as IDbDataSourceExecutorEx;
                if (exx != null)
                    exx.UseNoLock = true;
                exists = executor.GetNumberOfRows(new DataKey("fldMasterIWfId", activityInstance.WorkflowInstance.MasterWorkflowInstanceId).ToDictionary()) > 0;
                masterWorkflowInstanceDataExistsCache[ds.TableFullName] = exists;
            }

            return exists;
        }

        #endregion
    }
}
