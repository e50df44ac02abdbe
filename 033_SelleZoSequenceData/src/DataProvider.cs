/*
 * Decides, for every ADO.NET command of one provider, which connection it runs on and who closes
 * that connection. A call either borrows the connection of a DbTransaction or goes through
 * GetOpenConnection. GetOpenConnection returns the ambient scope's connection, which is never
 * closed here, or a new one inside a ConnectionWrapper that records ownership. Readers over an
 * owned connection get CommandBehavior.CloseConnection, so that connection lives until the caller
 * closes the reader. The Begin/End pairs wrap the derived provider's *Core results in a
 * DbAsyncResult, which carries the command and the connection to the End call. There, Complete
 * releases them exactly once.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Xml;
using SelleZo.Sequence.Data.Utility;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Runs commands of one ADO.NET provider against one connection string. Inside a
    /// TransactionScope a command runs on the connection kept for that transaction
    /// (TransactionScopeConnections); with a DbTransaction it runs on that transaction's
    /// connection; otherwise on a connection opened for it and closed after it. Derived providers
    /// add what their client library can do: XML readers, asynchronous execution.
    /// </summary>
    public abstract class DataProvider
    {
        private readonly string providerName;
        private readonly string connectionString;
        /// <summary>
        /// Every connection and data adapter made here comes from this factory. A derived provider
        /// that passes another factory changes all of them.
        /// </summary>
        private readonly DbProviderFactory factory;

        /// <summary>
        /// The connection string stays null here, and CreateConnection copies it onto every new
        /// connection as it is.
        /// </summary>
        protected DataProvider(string providerName)
            : this(providerName, null)
        {
        }

        /// <summary>
        /// DbProviderFactories.GetFactory looks the invariant name up among the registered
        /// providers and throws when it is not registered. This happens before the guards run.
        /// </summary>
        protected DataProvider(string providerName, string connectionString)
            : this(providerName, connectionString, DbProviderFactories.GetFactory(providerName))
        {
        }

        /// <summary>
        /// For providers whose connections are built on another provider's factory (the entity
        /// client wraps store connections).
        /// </summary>
        protected DataProvider(string providerName, string connectionString, DbProviderFactory factory)
        {
            // Only the name and the factory are checked; a null or empty connection string is
            // accepted.
            Guard.ArgumentNotNullOrEmpty("providerName", providerName);
            Guard.ArgumentNotNull("factory", factory);

            this.providerName = providerName;
            this.connectionString = connectionString;
            this.factory = factory;
        }

        /// <summary>
        /// The invariant name of the provider, e.g. System.Data.SqlClient.
        /// </summary>
        public string ProviderName { get { return providerName; } }

        public string ConnectionString { get { return connectionString; } }

        /// <summary>
        /// Makes the commands, parameters, connections and adapters of this provider.
        /// </summary>
        public DbProviderFactory Factory { get { return factory; } }

        /// <summary>
        /// Whether the Begin/End methods can be used.
        /// </summary>
        public virtual bool SupportsAsync { get { return false; } }

        #region Connections

        /// <summary>
        /// This always returns a new, closed connection. Both GetNew* methods and GetOpenConnection
        /// go through it, so a derived provider that overrides it changes how all of them build
        /// connections.
        /// </summary>
        protected virtual DbConnection CreateConnection()
        {
            DbConnection connection = factory.CreateConnection();
            connection.ConnectionString = connectionString;
            return connection;
        }

        public DbConnection GetNewClosedConnection()
        {
            return CreateConnection();
        }

        public DbConnection GetNewOpenConnection()
        {
            DbConnection connection = CreateConnection();
            try
            {
                connection.Open();
            }
            catch
            {
                // The connection is disposed when Open fails, so the caller never receives a
                // half-made connection; the original exception is then rethrown.
                connection.Dispose();
                throw;
            }
            return connection;
        }

        /// <summary>
        /// The wrapper's Dispose closes a connection this call opened. The synchronous methods use
        /// it in using blocks.
        /// </summary>
        internal ConnectionWrapper GetOpenConnection()
        {
            return GetOpenConnection(true);
        }

        /// <summary>
        /// The connection of the ambient transaction scope, which the wrapper never closes, or a
        /// new open one, which the wrapper closes on Dispose when disposeInnerConnection is true.
        /// </summary>
        internal ConnectionWrapper GetOpenConnection(bool disposeInnerConnection)
        {
            // A non-null result means an ambient scope already holds a connection for this
            // provider. It is wrapped as neither disposed nor owned, so the scope keeps it open
            // after the call.
            DbConnection connection = TransactionScopeConnections.GetConnection(this);
            if (connection != null)
                return new ConnectionWrapper(connection, false, false);

            // A fresh connection is always owned. disposeInnerConnection only decides whether the
            // wrapper's Dispose closes it; ExecuteReader turns it off so that the reader does the
            // closing.
            return new ConnectionWrapper(GetNewOpenConnection(), disposeInnerConnection, true);
        }

        protected static void PrepareCommand(DbCommand command, DbConnection connection)
        {
            Guard.ArgumentNotNull("command", command);
            Guard.ArgumentNotNull("connection", connection);

            command.Connection = connection;
        }

        protected static void PrepareCommand(DbCommand command, DbTransaction transaction)
        {
            Guard.ArgumentNotNull("command", command);
            Guard.ArgumentNotNull("transaction", transaction);

            // The command takes the transaction's connection as well as the transaction itself, so
            // it runs inside that transaction.
            command.Connection = transaction.Connection;
            command.Transaction = transaction;
        }

        #endregion

        #region Synchronous execution

        public virtual int ExecuteNonQuery(DbCommand command)
        {
            // The using block closes a connection opened for this call as soon as the command
            // finishes. It leaves an ambient scope's connection open.
            using (ConnectionWrapper wrapper = GetOpenConnection())
            {
                PrepareCommand(command, wrapper.Connection);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// The caller owns the transaction and its connection; nothing is opened or closed here.
        /// </summary>
        public virtual int ExecuteNonQuery(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteNonQuery();
        }

        public virtual object ExecuteScalar(DbCommand command)
        {
            using (ConnectionWrapper wrapper = GetOpenConnection())
            {
                PrepareCommand(command, wrapper.Connection);
                return command.ExecuteScalar();
            }
        }

        public virtual object ExecuteScalar(DbCommand command, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteScalar();
        }

        public virtual IDataReader ExecuteReader(DbCommand command)
        {
            return ExecuteReader(command, CommandBehavior.Default);
        }

        /// <summary>
        /// A connection opened for this call is closed together with the reader, whatever
        /// behavior the caller asks for.
        /// </summary>
        public virtual IDataReader ExecuteReader(DbCommand command, CommandBehavior cmdBehavior)
        {
            // False, because the returned reader still reads from the connection after this method
            // returns, so the wrapper must not close it.
            ConnectionWrapper wrapper = GetOpenConnection(false);
            try
            {
                PrepareCommand(command, wrapper.Connection);
                // Only an owned connection gets CloseConnection. An ambient scope's connection
                // must outlive the reader.
                if (wrapper.IsOwned)
                    cmdBehavior |= CommandBehavior.CloseConnection;
                return command.ExecuteReader(cmdBehavior);
            }
            catch
            {
                // If preparing or executing fails, no reader exists to close the connection. An
                // owned connection is therefore disposed here before the exception is rethrown.
                if (wrapper.IsOwned)
                    wrapper.Connection.Dispose();
                throw;
            }
        }

        public virtual IDataReader ExecuteReader(DbCommand command, DbTransaction transaction)
        {
            return ExecuteReader(command, transaction, CommandBehavior.Default);
        }

        public virtual IDataReader ExecuteReader(DbCommand command, DbTransaction transaction, CommandBehavior cmdBehavior)
        {
            PrepareCommand(command, transaction);
            return command.ExecuteReader(cmdBehavior);
        }

        /// <summary>
        /// Providers whose commands can return XML override this.
        /// </summary>
        public virtual XmlReader ExecuteXmlReader(DbCommand command)
        {
            throw DbThrowUtil.DataProviderExecuteXmlReaderNotSupported();
        }

        public virtual XmlReader ExecuteXmlReader(DbCommand command, DbTransaction transaction)
        {
            throw DbThrowUtil.DataProviderExecuteXmlReaderNotSupported();
        }

        public virtual DataSet ExecuteDataSet(DbCommand command)
        {
            var dataSet = new DataSet();
            // The invariant locale keeps string comparisons inside the data set independent of the
            // thread culture. The single result set lands in a table named Table.
            dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            LoadDataSet(command, dataSet, new[] { "Table" });
            return dataSet;
        }

        public virtual DataSet ExecuteDataSet(DbCommand command, DbTransaction transaction)
        {
            var dataSet = new DataSet();
            dataSet.Locale = System.Globalization.CultureInfo.InvariantCulture;
            LoadDataSet(command, dataSet, new[] { "Table" }, transaction);
            return dataSet;
        }

        /// <summary>
        /// The result sets of the command fill the tables named by tableNames, in order.
        /// </summary>
        public virtual void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            using (ConnectionWrapper wrapper = GetOpenConnection())
            {
                PrepareCommand(command, wrapper.Connection);
                DoLoadDataSet(command, dataSet, tableNames);
            }
        }

        public virtual void LoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames, DbTransaction transaction)
        {
            PrepareCommand(command, transaction);
            DoLoadDataSet(command, dataSet, tableNames);
        }

        public virtual void LoadDataTable(DbCommand command, DataTable table)
        {
            Guard.ArgumentNotNull("table", table);

            using (ConnectionWrapper wrapper = GetOpenConnection())
            {
                PrepareCommand(command, wrapper.Connection);
                using (DbDataAdapter adapter = factory.CreateDataAdapter())
                {
                    adapter.SelectCommand = command;
                    // Only the first result set fills the table. The adapter uses the connection
                    // already opened above, and the using block closes that connection if this
                    // call owns it.
                    adapter.Fill(table);
                }
            }
        }

        private void DoLoadDataSet(DbCommand command, DataSet dataSet, string[] tableNames)
        {
            Guard.ArgumentNotNull("dataSet", dataSet);
            Guard.ArgumentNotNull("tableNames", tableNames);
            // At least one name is required, and each must be non-empty. Result sets beyond the
            // names keep the adapter's default names.
            if (tableNames.Length == 0)
                throw new ArgumentException("tableNames");
            for (int i = 0; i < tableNames.Length; i++)
                Guard.ArgumentNotNullOrEmpty("tableNames[" + i + "]", tableNames[i]);

            using (DbDataAdapter adapter = factory.CreateDataAdapter())
            {
                adapter.SelectCommand = command;

                // The adapter names the result sets Table, Table1, Table2...
                for (int i = 0; i < tableNames.Length; i++)
                    adapter.TableMappings.Add(i == 0 ? "Table" : "Table" + i, tableNames[i]);

                adapter.Fill(dataSet);
            }
        }

        #endregion

        #region Asynchronous execution

        public IAsyncResult BeginExecuteScalar(DbCommand command, AsyncCallback callback, object state)
        {
            // The command passed in is not disposed by the call. Each public Begin must be ended
            // by the End of the same kind, which DbAsyncResult.Get checks.
            return BeginExecuteScalarInternal(command, callback, state, false);
        }

        public IAsyncResult BeginExecuteScalar(DbCommand command, DbTransaction transaction, AsyncCallback callback, object state)
        {
            return BeginExecuteScalarInternal(command, transaction, callback, state, false);
        }

        public IAsyncResult BeginExecuteReader(DbCommand command, AsyncCallback callback, object state)
        {
            return BeginExecuteReader(command, CommandBehavior.Default, callback, state);
        }

        public IAsyncResult BeginExecuteReader(DbCommand command, CommandBehavior cmdBehavior, AsyncCallback callback, object state)
        {
            return BeginReader(command, null, cmdBehavior, callback, state, false, false);
        }

        public IAsyncResult BeginExecuteReader(DbCommand command, DbTransaction transaction, AsyncCallback callback, object state)
        {
            return BeginExecuteReader(command, transaction, CommandBehavior.Default, callback, state);
        }

        public IAsyncResult BeginExecuteReader(DbCommand command, DbTransaction transaction, CommandBehavior cmdBehavior, AsyncCallback callback, object state)
        {
            Guard.ArgumentNotNull("transaction", transaction);
            return BeginReader(command, transaction, cmdBehavior, callback, state, false, false);
        }

        public object EndExecuteScalar(IAsyncResult asyncResult)
        {
            DbAsyncResult result = DbAsyncResult.Get(asyncResult, this, DbAsyncKind.Scalar);
            try
            {
                // The scalar is read through a reader: the first column of the first row, or null
                // when there are no rows.
                using (IDataReader reader = EndExecuteReaderCore(result.Command, result.InnerResult))
                {
                    return reader.Read() ? reader.GetValue(0) : null;
                }
            }
            finally
            {
                // The argument is true because the scalar path never asked the reader to close the
                // connection. An owned connection is therefore closed here once the value is read,
                // even when reading fails.
                result.Complete(true);
            }
        }

        /// <summary>
        /// A connection opened for the call stays open until the caller closes the reader.
        /// </summary>
        public IDataReader EndExecuteReader(IAsyncResult asyncResult)
        {
            DbAsyncResult result = DbAsyncResult.Get(asyncResult, this, DbAsyncKind.Reader);
            bool succeeded = false;
            try
            {
                IDataReader reader = EndExecuteReaderCore(result.Command, result.InnerResult);
                succeeded = true;
                return reader;
            }
            finally
            {
                // On success an owned connection stays open for the reader, which was started with
                // CloseConnection. Only a failed End closes the connection here.
                result.Complete(!succeeded);
            }
        }

        public int EndExecuteNonQuery(IAsyncResult asyncResult)
        {
            DbAsyncResult result = DbAsyncResult.Get(asyncResult, this, DbAsyncKind.NonQuery);
            try
            {
                return EndExecuteNonQueryCore(result.Command, result.InnerResult);
            }
            finally
            {
                // The command and an owned connection are released whether the command succeeded
                // or not.
                result.Complete(true);
            }
        }

        /// <summary>
        /// disposeCommand: the command was built for this call and is disposed when it ends.
        /// </summary>
        internal IAsyncResult BeginExecuteScalarInternal(DbCommand command, AsyncCallback callback, object state, bool disposeCommand)
        {
            // A scalar runs as a reader without CloseConnection; EndExecuteScalar closes the
            // connection itself.
            return BeginReader(command, null, CommandBehavior.Default, callback, state, disposeCommand, true);
        }

        internal IAsyncResult BeginExecuteScalarInternal(DbCommand command, DbTransaction transaction, AsyncCallback callback, object state, bool disposeCommand)
        {
            Guard.ArgumentNotNull("transaction", transaction);
            return BeginReader(command, transaction, CommandBehavior.Default, callback, state, disposeCommand, true);
        }

        internal IAsyncResult BeginExecuteReaderInternal(DbCommand command, AsyncCallback callback, object state, bool disposeCommand)
        {
            return BeginReader(command, null, CommandBehavior.Default, callback, state, disposeCommand, false);
        }

        internal IAsyncResult BeginExecuteReaderInternal(DbCommand command, DbTransaction transaction, AsyncCallback callback, object state, bool disposeCommand)
        {
            Guard.ArgumentNotNull("transaction", transaction);
            return BeginReader(command, transaction, CommandBehavior.Default, callback, state, disposeCommand, false);
        }

        internal IAsyncResult BeginExecuteNonQueryInternal(DbCommand command, AsyncCallback callback, object state, bool disposeCommand)
        {
            return BeginNonQuery(command, null, callback, state, disposeCommand);
        }

        internal IAsyncResult BeginExecuteNonQueryInternal(DbCommand command, DbTransaction transaction, AsyncCallback callback, object state, bool disposeCommand)
        {
            Guard.ArgumentNotNull("transaction", transaction);
            return BeginNonQuery(command, transaction, callback, state, disposeCommand);
        }

        private IAsyncResult BeginReader(DbCommand command, DbTransaction transaction, CommandBehavior cmdBehavior, AsyncCallback callback, object state, bool disposeCommand, bool scalar)
        {
            // Prepare opens or borrows the connection before the provider is asked to start. It
            // throws at once when SupportsAsync is false.
            DbAsyncResult result = Prepare(command, transaction, callback, state, disposeCommand, scalar ? DbAsyncKind.Scalar : DbAsyncKind.Reader);
            try
            {
                // A reader keeps the connection opened for it until the reader is closed.
                if (!scalar && result.Wrapper != null && result.Wrapper.IsOwned)
                    cmdBehavior |= CommandBehavior.CloseConnection;
                // The inner callback is this result's OnInnerCompleted. The caller's callback
                // therefore receives the DbAsyncResult that it must pass to End, not the
                // provider's own result.
                result.SetInnerResult(BeginExecuteReaderCore(command, cmdBehavior, result.OnInnerCompleted, null));
            }
            catch
            {
                // If starting fails, no End call will follow. The command and an owned connection
                // are released here before the exception is rethrown.
                result.Complete(true);
                throw;
            }
            return result;
        }

        private IAsyncResult BeginNonQuery(DbCommand command, DbTransaction transaction, AsyncCallback callback, object state, bool disposeCommand)
        {
            DbAsyncResult result = Prepare(command, transaction, callback, state, disposeCommand, DbAsyncKind.NonQuery);
            try
            {
                result.SetInnerResult(BeginExecuteNonQueryCore(command, result.OnInnerCompleted, null));
            }
            catch
            {
                result.Complete(true);
                throw;
            }
            return result;
        }

        private DbAsyncResult Prepare(DbCommand command, DbTransaction transaction, AsyncCallback callback, object state, bool disposeCommand, DbAsyncKind kind)
        {
            if (!SupportsAsync)
                throw DbThrowUtil.AsyncOperationsNotSupported();
            Guard.ArgumentNotNull("command", command);

            // The wrapper stays null when a transaction is given. Complete checks for null, so a
            // transaction's connection is never closed.
            ConnectionWrapper wrapper = null;
            if (transaction != null)
            {
                PrepareCommand(command, transaction);
            }
            else
            {
                // The connection taken here is kept in the result, and its wrapper is never
                // disposed. Complete is what releases the connection.
                wrapper = GetOpenConnection();
                PrepareCommand(command, wrapper.Connection);
            }
            return new DbAsyncResult(this, kind, command, wrapper, disposeCommand, callback, state);
        }

        /// <summary>
        /// When overridden in a derived class, starts running the command for a reader.
        /// </summary>
        protected virtual IAsyncResult BeginExecuteReaderCore(DbCommand command, CommandBehavior cmdBehavior, AsyncCallback callback, object state)
        {
            // A provider that reports SupportsAsync overrides all four Core methods. The callback
            // it receives is DbAsyncResult.OnInnerCompleted.
            throw DbThrowUtil.AsyncOperationsNotSupported();
        }

        protected virtual IDataReader EndExecuteReaderCore(DbCommand command, IAsyncResult asyncResult)
        {
            throw DbThrowUtil.AsyncOperationsNotSupported();
        }

        protected virtual IAsyncResult BeginExecuteNonQueryCore(DbCommand command, AsyncCallback callback, object state)
        {
            throw DbThrowUtil.AsyncOperationsNotSupported();
        }

        protected virtual int EndExecuteNonQueryCore(DbCommand command, IAsyncResult asyncResult)
        {
            throw DbThrowUtil.AsyncOperationsNotSupported();
        }

        #endregion

        /// <summary>
        /// An open connection and whether disposing the wrapper closes it.
        /// </summary>
        internal sealed class ConnectionWrapper : IDisposable
        {
            private readonly DbConnection connection;
            private readonly bool disposeConnection;
            /// <summary>
            /// isOwned says whether this code opened the connection, apart from whether Dispose
            /// closes it. ExecuteReader's wrapper is owned yet does not dispose.
            /// </summary>
            private readonly bool isOwned;

            internal ConnectionWrapper(DbConnection connection, bool disposeConnection, bool isOwned)
            {
                this.connection = connection;
                this.disposeConnection = disposeConnection;
                this.isOwned = isOwned;
            }

            public DbConnection Connection { get { return connection; } }

            /// <summary>
            /// False for the connection of an ambient transaction, which outlives the call.
            /// </summary>
            internal bool IsOwned { get { return isOwned; } }

            public void Dispose()
            {
                if (disposeConnection)
                    connection.Dispose();
            }
        }

        /// <summary>
        /// Each DbAsyncResult stores its kind, so an End method rejects results of another kind.
        /// </summary>
        private enum DbAsyncKind { Scalar, Reader, NonQuery }

        /// <summary>
        /// What an asynchronous call hands to its End method: the provider's own result, the
        /// command, and the connection opened for the call.
        /// </summary>
        private sealed class DbAsyncResult : IAsyncResult
        {
            private readonly DataProvider provider;
            private readonly DbAsyncKind kind;
            private readonly AsyncCallback callback;
            private readonly object state;
            private readonly bool disposeCommand;
            /// <summary>
            /// This stays null until the provider's Begin returns or its callback fires, whichever
            /// comes first.
            /// </summary>
            private IAsyncResult innerResult;
            /// <summary>
            /// The value is 0 until Complete first runs, and 1 afterwards.
            /// </summary>
            private int completed;

            internal DbAsyncResult(DataProvider provider, DbAsyncKind kind, DbCommand command, ConnectionWrapper wrapper, bool disposeCommand, AsyncCallback callback, object state)
            {
                this.provider = provider;
                this.kind = kind;
                this.Command = command;
                this.Wrapper = wrapper;
                this.disposeCommand = disposeCommand;
                this.callback = callback;
                this.state = state;
            }

            internal DbCommand Command { get; private set; }

            internal ConnectionWrapper Wrapper { get; private set; }

            internal IAsyncResult InnerResult { get { return innerResult; } }

            public object AsyncState { get { return state; } }

            public WaitHandle AsyncWaitHandle { get { return innerResult.AsyncWaitHandle; } }

            public bool CompletedSynchronously { get { return innerResult.CompletedSynchronously; } }

            /// <summary>
            /// This is false while the provider's result is not yet known, for example between
            /// Prepare and the return of the provider's Begin.
            /// </summary>
            public bool IsCompleted { get { return innerResult != null && innerResult.IsCompleted; } }

            internal static DbAsyncResult Get(IAsyncResult asyncResult, DataProvider provider, DbAsyncKind kind)
            {
                Guard.ArgumentNotNull("asyncResult", asyncResult);
                var result = asyncResult as DbAsyncResult;
                // Passing a BeginExecuteReader result to EndExecuteScalar, or a result from
                // another DataProvider, throws ArgumentException.
                if (result == null || result.provider != provider || result.kind != kind)
                    throw new ArgumentException(null, "asyncResult");
                return result;
            }

            internal void SetInnerResult(IAsyncResult result)
            {
                // Only the first value is kept. When the provider completes so fast that
                // OnInnerCompleted runs before Begin returns, the later assignment from
                // BeginReader is ignored.
                Interlocked.CompareExchange(ref innerResult, result, null);
            }

            /// <summary>
            /// The caller's callback gets this result, so that it can pass it to End.
            /// </summary>
            internal void OnInnerCompleted(IAsyncResult result)
            {
                // The result is set here as well, so a caller's callback that calls End at once
                // sees InnerResult even before Begin has returned.
                SetInnerResult(result);
                if (callback != null)
                    callback(this);
            }

            /// <summary>
            /// Runs once: disposes the command built for the call and, when closeConnection is
            /// true, the connection opened for it.
            /// </summary>
            internal void Complete(bool closeConnection)
            {
                // The exchange makes Complete run once across threads. A second call, such as an
                // End after an earlier Complete, does nothing.
                if (Interlocked.Exchange(ref completed, 1) != 0)
                    return;
                if (disposeCommand)
                    Command.Dispose();
                // An ambient scope's connection is never closed, whatever closeConnection says.
                if (closeConnection && Wrapper != null && Wrapper.IsOwned)
                    Wrapper.Connection.Dispose();
            }
        }
    }
}
