/*
 * Declares the table-level data contract on top of IDbDataSourceExecutor. It covers reads filtered
 * by a name-to-value dictionary or a DbDataSourceExecutionFilter, reads that follow relations, row
 * counting, filling a caller's DataTable, and writes for insert, update, delete and
 * insert-or-update, with Inserted, Deleted and Updated events. Reads return object, so callers
 * must know the concrete shape an implementation hands back.
 */
#region Using Directives
using System.Collections.Generic;
using System.Data;
#endregion

namespace SelleZo.Sequence.Data
{
    #region IDbTableDataSourceExecutor Interface
    public interface IDbTableDataSourceExecutor : IDbDataSourceExecutor
    {
        /// <summary>
        /// Each later overload adds an orderBy string, paging by pageSize and pageNumber, or both;
        /// variants with an out int also report totalRowsNumber alongside the result.
        /// </summary>
        object Execute(IDictionary<string, object> filter);
        object Execute(IDictionary<string, object> filter, string orderBy);
        object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber);
        object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber);
        object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy);
        object Execute(IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber);
        object Execute(DbDataSourceExecutionFilter filter);
        object Execute(DbDataSourceExecutionFilter filter, string orderBy);
        object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber);
        object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber);
        object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy);
        object Execute(DbDataSourceExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber);

        /// <summary>
        /// Same overload ladder as Execute, but it takes a relation-aware filter type instead of a
        /// plain one.
        /// </summary>
        object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter);
        object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, string orderBy);
        object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, out int totalRowsNumber);
        object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber);
        object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy);
        object ExecuteWithRelations(DbDataSourceRelationExecutionFilter filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber);

        int GetNumberOfRows(IDictionary<string, object> filter);
        /// <summary>
        /// Fills the table the caller passes in rather than returning one, so the caller creates
        /// and owns the DataTable.
        /// </summary>
        void LoadDataTable(DataTable table, IDictionary<string, object> filter);
        void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber);
        void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, out int totalRowsNumber);
        void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy);
        void LoadDataTable(DataTable table, IDictionary<string, object> filter, int pageSize, int pageNumber, string orderBy, out int totalRowsNumber);

        /// <summary>
        /// Insert and insert-or-update return object, while update and delete return an int.
        /// </summary>
        object ExecuteInsert(IDictionary<string, object> tableData);
        int ExecuteUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter);
        int ExecuteDelete(IDictionary<string, object> filter);
        object ExecuteInsertOrUpdate(IDictionary<string, object> tableData, IDictionary<string, object> filter);

        /// <summary>
        /// All three events share DbTableDataSourceStatusEventHandler, so one handler method can
        /// serve inserts, deletes and updates.
        /// </summary>
        event DbTableDataSourceStatusEventHandler Inserted;
        event DbTableDataSourceStatusEventHandler Deleted;
        event DbTableDataSourceStatusEventHandler Updated;
    }
    #endregion

    #region IDbTableDataSourceExecutorEx Interface
    /// <summary>
    /// Has no access modifier, so it is internal and visible only inside its assembly; its method
    /// returns an int.
    /// </summary>
    interface IDbTableDataSourceExecutorEx
    {
        int ExecuteInsertIfNotExists(IDictionary<string, object> tableData, IDictionary<string, object> filter);
    }
    #endregion
}
