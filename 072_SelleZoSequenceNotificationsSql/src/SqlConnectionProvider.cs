/*
 * Hands out SQL connections built from the connection string in the sequence.engine/persistence
 * configuration section. The static constructor reads that section once and derives three
 * providers: the unchanged string, a pooled variant and a non-pooled variant. Both variants switch
 * on asynchronous processing where the provider supports that keyword. WaitForConnectionAsync
 * retries until a connection opens, while Create opens once and lets errors propagate; callers own
 * and dispose every returned connection.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Threading;
    using System.Threading.Tasks;
    using SelleZo.Sequence.Configuration;

    internal sealed class SqlConnectionProvider
    {
        internal static SqlConnectionProvider DefaultConnection { get; }
        internal static SqlConnectionProvider SendConnection { get; }
        internal static SqlConnectionProvider ReceiveConnection { get; }

        private readonly string connectionString;

        /// <summary>
        /// Runs on first use of the type. A missing section makes the member access throw, which
        /// surfaces as TypeInitializationException on every later use.
        /// </summary>
        static SqlConnectionProvider()
        {
            string connectionString = ((WorkflowEnginePersistenceConfigurationSection)System.Configuration.ConfigurationManager.GetSection("sequence.engine/persistence")).Database.ConnectionString;

            string sendConnectionString = GetConnectionString(connectionString, true, true);
            string receiveConnectionString = GetConnectionString(connectionString, true, false);

            DefaultConnection = new SqlConnectionProvider(connectionString);
            SendConnection = new SqlConnectionProvider(sendConnectionString);
            ReceiveConnection = new SqlConnectionProvider(receiveConnectionString);
        }

        private SqlConnectionProvider(string connectionString)
        {
            this.connectionString = connectionString;
        }

        private static string GetConnectionString(string connectionString, bool async, bool pooling)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(connectionString);
            // Mono's SqlClient knows no such keyword (asynchronous calls need no switch there) and throws on it.
            if (builder.ContainsKey("Asynchronous Processing")) builder["Asynchronous Processing"] = async;
            // SendConnection keeps pooling on and ReceiveConnection turns it off, so each receive
            // connection is opened and closed physically.
            builder["Pooling"] = pooling;
            return builder.ConnectionString;
        }

        /// <summary>
        /// Opens a new connection for each attempt and disposes it on failure. Errors that
        /// IsCatchableExceptionType rejects are rethrown; the others wait retryInterval before the
        /// next attempt. Cancellation during the wait makes Task.Delay throw TaskCanceledException,
        /// while cancellation seen before an attempt exits the loop.
        /// </summary>
        internal async Task<SqlConnection> WaitForConnectionAsync(CancellationToken cancellationToken, TimeSpan retryInterval)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                var connection = new SqlConnection(this.connectionString);

                try
                {
                    connection.Open();
                    return connection;
                }
                catch (Exception ex)
                {
                    connection.Dispose();

                    if (!ex.IsCatchableExceptionType())
                    {
                        throw;
                    }

                    await Task.Delay(retryInterval, cancellationToken);
                    continue;
                }
            }

            // Reached only when the loop check sees cancellation; the connection returned here is
            // new and not opened.
            return new SqlConnection();
        }

        /// <summary>
        /// Opens synchronously with no retry, so any failure to open reaches the caller.
        /// </summary>
        internal SqlConnection Create()
        {
            var connection = new SqlConnection(this.connectionString);
            connection.Open();
            return connection;
        }
    }
}
