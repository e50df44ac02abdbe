/*
 * Wraps another table data source executor for a system table. Reads with an empty filter are
 * served by the owner's data manager using the table id, while all other reads, paged reads and
 * relation queries go straight to the inner executor. Writes first check that the current user may
 * write the table. They then hook the inner executor's matching events only for the length of the
 * call and re-raise them with this wrapper as sender. ExecuteInternal and LoadDataTableInternal
 * skip the data manager path and call the inner executor directly.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Data;

using Vol = SelleZo.Sequence.Volatile;
using SelleZo.Sequence.Data.Metadata;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Runtime;

using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    internal sealed class DbSystemTableDataSourceExecutor : IDbTableDataSourceExecutor
    {
        /// <summary>
        /// Supplies the table id and the data manager, which are used both for empty-filter reads
        /// and for permission checks.
        /// </summary>
        private readonly DbSystemTableDataSourceDefinition owner;
        private readonly IDbTableDataSourceExecutor innerExecutor;

        internal DbSystemTableDataSourceExecutor(DbSystemTableDataSourceDefinition owner, IDbTableDataSourceExecutor innerExecutor)
        {
            this.owner = owner;
            this.innerExecutor = innerExecutor;
        }

        /// <summary>
        /// This event and the two below are raised only while a write call on this wrapper has the
        /// matching inner event hooked. Events the inner executor raises at other times are not
        /// forwarded.
        /// </summary>
        public event DbTableDataSourceStatusEventHandler Inserted;

        public event DbTableDataSourceStatusEventHandler Deleted;

        public event DbTableDataSourceStatusEventHandler Updated;

        #region IDbDataSourceExecutor Members

        public object Execute(IDictionary<string, object> filter)
        {
            // A non-empty filter and a null filter both go to the inner executor. Only a non-null
            // filter with no entries takes the data manager path through Execute().
            if (filter != null && filter.Count == 0)
                return Execute();

            return innerExecutor.Execute(filter);
        }

        public object Execute(IDictionary<string, object> filter, string orderBy)
        {
            return innerExecutor.Execute(filter, orderBy);
        }

        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber, out totalRowsNumber);
        }

        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber);
        }

        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber, orderBy);
        }

        public object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber, orderBy, out totalRowsNumber);
        }

        public object Execute(DbDataSourceExecutionFilter filter)
        {
            // Same rule as the dictionary overload: an empty execution filter reads through the
            // data manager, and null is passed on to the inner executor.
            if (filter != null && filter.Count == 0)
                return Execute();

            return innerExecutor.Execute(filter);
        }

        public object Execute(DbDataSourceExecutionFilter filter, string orderBy)
        {
            return innerExecutor.Execute(filter, orderBy);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber, out totalRowsNumber);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber, orderBy);
        }

        public object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            return innerExecutor.Execute(filter, pageSize, pageNumber, orderBy, out totalRowsNumber);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter)
        {
            return innerExecutor.ExecuteWithRelations(filter);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, string orderBy)
        {
            return innerExecutor.ExecuteWithRelations(filter, orderBy);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            return innerExecutor.ExecuteWithRelations(filter, pageSize, pageNumber, out totalRowsNumber);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber)
        {
            return innerExecutor.ExecuteWithRelations(filter, pageSize, pageNumber);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy)
        {
            return innerExecutor.ExecuteWithRelations(filter, pageSize, pageNumber, orderBy);
        }

        public object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            return innerExecutor.ExecuteWithRelations(filter, pageSize, pageNumber, orderBy, out totalRowsNumber);
        }

        #endregion

        #region IDbTableDataSourceExecutor Members

        public int GetNumberOfRows(IDictionary<string, object> filter)
        {
            return innerExecutor.GetNumberOfRows(filter);
        }

        public void LoadDataTable(DataTable table, IDictionary<string, object> filter)
        {
            // The filter must not be null here, because its Count is read before any call.
            if (filter.Count > 0)
            {
                innerExecutor.LoadDataTable(table, filter);
                return;
            }

            // With an empty filter the data manager fills its own table through the out parameter,
            // and its rows are merged into the caller's table.
            DataTable loaded;
            owner.DataManager.GetDataTable(owner.Id, out loaded);
            if (loaded != null)
                table.Merge(loaded);
        }

        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber)
        {
            innerExecutor.LoadDataTable(table, filter, pageSize, pageNumber);
        }

        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber)
        {
            innerExecutor.LoadDataTable(table, filter, pageSize, pageNumber, out totalRowsNumber);
        }

        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy)
        {
            innerExecutor.LoadDataTable(table, filter, pageSize, pageNumber, orderBy);
        }

        public void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber)
        {
            innerExecutor.LoadDataTable(table, filter, pageSize, pageNumber, orderBy, out totalRowsNumber);
        }

        public object ExecuteInsert(IDictionary<string, object> tableData)
        {
            // The permission check runs before the handler is attached and before the inner call,
            // so a refused user causes no write and no event.
            CheckPermissions();

            // The handler is attached only for this call and detached in finally, even when the
            // insert throws. This keeps handlers from piling up on the inner executor across
            // calls.
            innerExecutor.Inserted += OnInserted;
            try
            {
                return innerExecutor.ExecuteInsert(tableData);
            }
            finally
            {
                innerExecutor.Inserted -= OnInserted;
            }
        }

        public int ExecuteUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            CheckPermissions();

            innerExecutor.Updated += OnUpdated;
            try
            {
                return innerExecutor.ExecuteUpdate(tableData, filter);
            }
            finally
            {
                innerExecutor.Updated -= OnUpdated;
            }
        }

        public int ExecuteDelete(IDictionary<string, object> filter)
        {
            CheckPermissions();

            innerExecutor.Deleted += OnDeleted;
            try
            {
                return innerExecutor.ExecuteDelete(filter);
            }
            finally
            {
                innerExecutor.Deleted -= OnDeleted;
            }
        }

        /// <summary>
        /// The call may insert or update, so both events are hooked for its length.
        /// </summary>
        public object ExecuteInsertOrUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            CheckPermissions();

            innerExecutor.Inserted += OnInserted;
            innerExecutor.Updated += OnUpdated;
            try
            {
                return innerExecutor.ExecuteInsertOrUpdate(tableData, filter);
            }
            finally
            {
                innerExecutor.Inserted -= OnInserted;
                innerExecutor.Updated -= OnUpdated;
            }
        }

        public int ExecuteInsertIfNotExists(IDictionary<string, object> tableData, IDictionary<string, object> filter)
        {
            CheckPermissions();

            innerExecutor.Inserted += OnInserted;
            try
            {
                // The inner executor must also implement IDbTableDataSourceExecutorEx, or the cast
                // throws InvalidCastException after the handler is attached. The finally block
                // still detaches the handler in that case.
                return ((IDbTableDataSourceExecutorEx)innerExecutor).ExecuteInsertIfNotExists(tableData, filter);
            }
            finally
            {
                innerExecutor.Inserted -= OnInserted;
            }
        }

        #endregion

        #region IDataSourceExecutor Members

        /// <summary>
        /// Reads the whole table through the data manager by the owner's id, not through the inner
        /// executor. The empty-filter Execute overloads also end up here.
        /// </summary>
        public object Execute()
        {
            return owner.DataManager.GetData(owner.Id);
        }

        public System.Data.DataTable GetSchemaTable(DataSourceExecutionContext context)
        {
            return innerExecutor.GetSchemaTable(context);
        }

        /// <summary>
        /// Context-based execution is not supported by this wrapper and always throws.
        /// </summary>
        public object Execute(DataSourceExecutionContext context)
        {
            throw ThrowUtil.NotSupportedException();
        }

        #endregion

        #region Event Handlers
        

        /// <summary>
        /// Re-raises the inner event with this wrapper as sender and passes the same event
        /// arguments through. OnDeleted and OnUpdated below do the same for their events.
        /// </summary>
        private void OnInserted(object sender, DbTableDataSourceStatusEventArgs e)
        {
            if (Inserted != null)
                Inserted(this, e);
        }

        private void OnDeleted(object sender, DbTableDataSourceStatusEventArgs e)
        {
            if (Deleted != null)
                Deleted(this, e);
        }

        private void OnUpdated(object sender, DbTableDataSourceStatusEventArgs e)
        {
            if (Updated != null)
                Updated(this, e);
        }

        #endregion

        /// <summary>
        /// Reads through the inner executor directly, skipping the data manager path that Execute()
        /// uses.
        /// </summary>
        internal object ExecuteInternal()
        {
            return innerExecutor.Execute();
        }

        /// <summary>
        /// Loads through the inner executor for any filter, including an empty one that the public
        /// LoadDataTable would send to the data manager.
        /// </summary>
        internal void LoadDataTableInternal(DataTable table, IDictionary<string, object> filter)
        {
            innerExecutor.LoadDataTable(table, filter);
        }

        private void CheckPermissions()
        {
            // Developers and administrators pass without a permission lookup. Any other user needs
            // a table permission of exactly Write for this table id, and any other value throws an
            // unauthorized-access exception.
            var currentUser = owner.DataManager.Engine.GetCurrentUser();
            if (!currentUser.IsDeveloper && !currentUser.IsAdministrator)
            {
                var authorizationService = owner.DataManager.Engine.GetService<IAuthorizationService>();
                if (authorizationService.GetTablePermission(currentUser.UserId, owner.Id) != TablePermissionAccess.Write)
                    throw ThrowUtil.SystemDataUnauthorizedAccess();
            }
        }
    }
}
