/*
 * Shares one open connection per connection string within each ambient System.Transactions
 * transaction, so repeated data access in the same scope reuses that connection. GetConnection
 * looks up or creates the per-transaction map and opens a connection on the first request for each
 * connection string. It also subscribes to TransactionCompleted, so OnTransactionCompleted removes
 * the map and disposes its connections. RegisterEntityDataProvider marks connection strings for
 * which an EntityConnection is opened, and GetStoreConnection unwraps it for providers that are
 * not the entity client.
 */
namespace SelleZo.Sequence.Data
{
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Data.EntityClient;
    using System.Diagnostics;
    using System.Transactions;
    using SelleZo.Sequence.Data.Entities;
    using SelleZo.Sequence.Utility;

    internal static class TransactionScopeConnections
    {
        /// <summary>
        /// Keyed by transaction, then by connection string; the outer dictionary is guarded by
        /// locking on itself.
        /// </summary>
        static readonly Dictionary<Transaction, Dictionary<string, DbConnection>> transactionConnections = new Dictionary<Transaction, Dictionary<string, DbConnection>>();
        /// <summary>
        /// Maps a registered connection string to the provider name that registered it;
        /// re-registering the same string overwrites the name.
        /// </summary>
        static readonly IDictionary<string, string> registeredEntityConnections = new Dictionary<string, string>().Synchronized();

        internal static DbConnection GetConnection(DataProvider provider)
        {
            Transaction transaction = Transaction.Current;
            // Outside a transaction scope this returns null, and callers fall back to their own
            // connection.
            if (transaction == null)
                return null;

            Dictionary<string, DbConnection> connections;
            lock (transactionConnections)
            {
                transactionConnections.TryGetValue(transaction, out connections);
            }

            DbConnection connection;

            if (connections != null)
            {
                connections.TryGetValue(provider.ConnectionString, out connection);

                if (connection != null)
                    return GetStoreConnection(connection, provider);
            }
            else
            {
                connections = new Dictionary<string, DbConnection>();

                lock (transactionConnections)
                {
                    transactionConnections.Add(transaction, connections);
                }
            }

            Debug.Assert(connections != null);

            if (connections.ContainsKey(provider.ConnectionString))
            {
                connection = connections[provider.ConnectionString];
            }
            else
            {
                connection = GetNewOpenStoreConnection(provider);
                // The handler is added once per new connection string. For example, with two
                // connection strings in one transaction OnTransactionCompleted runs twice, and the
                // second run finds no entry and returns early.
                transaction.TransactionCompleted += new TransactionCompletedEventHandler(OnTransactionCompleted);
                connections.Add(provider.ConnectionString, connection);
            }

            return GetStoreConnection(connection, provider);
        }

        internal static void RegisterEntityDataProvider(DataProvider provider)
        {
            registeredEntityConnections[provider.ConnectionString] = provider.ProviderName;
        }

        private static DbConnection GetNewOpenStoreConnection(DataProvider provider)
        {
            DbConnection connection = null;
            string registeredProviderName;

            if (registeredEntityConnections.TryGetValue(provider.ConnectionString, out registeredProviderName))
            {
                // An entity connection is opened only when the registered name equals the
                // requesting provider's name or is the entity client; otherwise the plain open
                // connection below is used.
                if (registeredProviderName == provider.ProviderName || registeredProviderName == "System.Data.EntityClient")
                {
                    connection = new EntityDataProvider(provider.ConnectionString, provider.Factory).GetNewOpenConnection();
                }
            }

            if (connection == null)
            {
                connection = provider.GetNewOpenConnection();
            }

            return connection;
        }

        private static DbConnection GetStoreConnection(DbConnection connection, DataProvider provider)
        {
            // For example, an EntityConnection requested by a "System.Data.SqlClient" provider
            // yields its StoreConnection, while an entity client provider receives the
            // EntityConnection itself.
            if (connection is EntityConnection && provider.ProviderName != "System.Data.EntityClient")
            {
                return ((EntityConnection)connection).StoreConnection;
            }
            else
            {
                return connection;
            }
        }

        private static void OnTransactionCompleted(object sender, TransactionEventArgs e)
        {
            Dictionary<string, DbConnection> connections;
            lock (transactionConnections)
            {
                transactionConnections.TryGetValue(e.Transaction, out connections);
            }

            // A null map means an earlier callback for this transaction already removed it and
            // disposed its connections.
            if (connections == null)
                return;

            lock (transactionConnections)
            {
                transactionConnections.Remove(e.Transaction);
            }

            // Disposal runs outside the lock, after the map has been detached from the shared
            // dictionary.
            foreach (DbConnection connection in connections.Values)
            {
                connection.Dispose();
            }
        }
    }
}
