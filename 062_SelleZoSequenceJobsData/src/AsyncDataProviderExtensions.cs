/*
 * Wraps the DataProvider's Begin/End method pairs as Task-returning extension methods, so callers
 * can await scalar, reader and non-query calls. Each method gives Task.Factory.FromAsync two
 * lambdas. The first calls the matching Begin overload with the callback and state that FromAsync
 * supplies. The second calls the matching End method, whose return value becomes the task's
 * result. No state is kept between calls, and each method passes null as the async state object.
 * An exception thrown by an End method surfaces as a faulted task when it is awaited.
 */
using System.Data;
using System.Data.Common;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Jobs.Data
{
    /// <summary>
    /// Argument order differs between overloads because each one follows the Begin overload it
    /// forwards to. The transaction comes after the command in the DbCommand forms, but first in
    /// the stored procedure and command-text forms.
    /// </summary>
    public static class AsyncDataProviderExtensions
    {
        /// <summary>
        /// Runs the command through BeginExecuteScalar and EndExecuteScalar. The task's result is
        /// the object EndExecuteScalar returns, so callers cast it themselves.
        /// </summary>
        public static System.Threading.Tasks.Task<object> ExecuteScalarAsync(this DataProvider provider, DbCommand command)
        {
            // FromAsync invokes the begin lambda straight away, so the command starts when this
            // method is called, not when the task is awaited.
            return System.Threading.Tasks.Task<object>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteScalar(command, callback, state),
                res => provider.EndExecuteScalar(res), null);
        }
        /// <summary>
        /// Same as the scalar call above, but passes the given transaction to BeginExecuteScalar.
        /// </summary>
        public static System.Threading.Tasks.Task<object> ExecuteScalarAsync(this DataProvider provider, DbCommand command, DbTransaction transaction)
        {
            return System.Threading.Tasks.Task<object>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteScalar(command, transaction, callback, state),
                res => provider.EndExecuteScalar(res), null);
        }

        /// <summary>
        /// The caller owns the returned IDataReader and must dispose it; the SQL providers in this
        /// code wrap it in a using block.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, DbCommand command)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(command, callback, state),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// Forwards cmdBehavior unchanged to BeginExecuteReader.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, DbCommand command, CommandBehavior cmdBehavior)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(command, cmdBehavior, callback, state),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// Reader over a DbCommand that runs within the given transaction.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, DbCommand command, DbTransaction transaction)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(command, transaction, callback, state),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// Combines the transaction and CommandBehavior forms, and forwards both as given.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, DbCommand command, DbTransaction transaction, CommandBehavior cmdBehavior)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(command, transaction, cmdBehavior, callback, state),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// Runs a stored procedure by name. The params array goes as the last Begin argument, after
        /// the callback and state, because that is where BeginExecuteReader takes it.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, string storedProcedureName, params DbParameter[] parameters)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(storedProcedureName, callback, state, parameters),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// Stored procedure form within a transaction; here the transaction comes first, unlike in
        /// the DbCommand overloads.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, DbTransaction transaction, string storedProcedureName, params DbParameter[] parameters)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(transaction, storedProcedureName, callback, state, parameters),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// Runs command text of the given CommandType with no parameters.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, CommandType commandType, string commandText)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(commandType, commandText, callback, state),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// SqlJobHostDataProvider calls this with CommandType.StoredProcedure, a procedure name as
        /// commandText, and parameters built by Provider.CreateInParameter.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(commandType, commandText, callback, state, parameters),
                res => provider.EndExecuteReader(res), null);
        }
        /// <summary>
        /// Command text run within a transaction, without parameters.
        /// </summary>
        public static System.Threading.Tasks.Task<IDataReader> ExecuteReaderAsync(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText)
        {
            return System.Threading.Tasks.Task<IDataReader>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteReader(transaction, commandType, commandText, callback, state),
                res => provider.EndExecuteReader(res), null);
        }

        /// <summary>
        /// Non-query stored procedure call; the task's int is whatever EndExecuteNonQuery returns.
        /// </summary>
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, string storedProcedureName, params DbParameter[] parameters)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(storedProcedureName, callback, state, parameters),
                res => provider.EndExecuteNonQuery(res), null);
        }
        /// <summary>
        /// Stored procedure non-query within a transaction; the transaction comes first.
        /// </summary>
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, DbTransaction transaction, string storedProcedureName, params DbParameter[] parameters)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(transaction, storedProcedureName, callback, state, parameters),
                res => provider.EndExecuteNonQuery(res), null);
        }
        /// <summary>
        /// Non-query command text with no parameters.
        /// </summary>
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, CommandType commandType, string commandText)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(commandType, commandText, callback, state),
                res => provider.EndExecuteNonQuery(res), null);
        }
        /// <summary>
        /// SqlJobHostDataProvider.UpdateJobCompletedAsync uses this to call its update procedure
        /// with six parameters.
        /// </summary>
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(commandType, commandText, callback, state, parameters),
                res => provider.EndExecuteNonQuery(res), null);
        }
        /// <summary>
        /// Non-query command text within a transaction, without parameters.
        /// </summary>
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(transaction, commandType, commandText, callback, state),
                res => provider.EndExecuteNonQuery(res), null);
        }
        /// <summary>
        /// Non-query command text within a transaction, with parameters forwarded after the
        /// callback and state.
        /// </summary>
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, DbTransaction transaction, CommandType commandType, string commandText, params DbParameter[] parameters)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(transaction, commandType, commandText, callback, state, parameters),
                res => provider.EndExecuteNonQuery(res), null);
        }
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, DbCommand command)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(command, callback, state),
                res => provider.EndExecuteNonQuery(res), null);
        }
        /// <summary>
        /// DbCommand non-query run within the given transaction.
        /// </summary>
        public static System.Threading.Tasks.Task<int> ExecuteNonQueryAsync(this DataProvider provider, DbCommand command, DbTransaction transaction)
        {
            return System.Threading.Tasks.Task<int>.Factory.FromAsync(
                (callback, state) => provider.BeginExecuteNonQuery(command, transaction, callback, state),
                res => provider.EndExecuteNonQuery(res), null);
        }
    }
}
