/*
 * Manages one SQL Service Broker dialog for a named endpoint. Start opens a connection, checks
 * that the broker is enabled and calls Initialize inside a read-committed transaction, then
 * launches a loop that keeps the dialog alive at a fixed interval. SendMessage and
 * GetMessagesAsync run on connections the caller owns, and Renew replaces the dialog handle after
 * connectivity loss. Dispose runs stopAction, which becomes Stop only once Start passes its
 * checks, so disposing an instance that never started touches no database. Stop cancels the shared
 * token source, ending the keep-alive loop and any pending receive, and then drops the endpoint.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Data.SqlClient;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Transactions;
    using SelleZo.Sequence.Diagnostics;

    internal sealed class ServiceBroker : IDisposable
    {
        /// <summary>
        /// Set by Start and again by Renew. The keep-alive loop and every receive read it.
        /// </summary>
        private Guid dialogHandle;
        /// <summary>
        /// Shared by Start, the keep-alive loop and GetMessagesAsync, and cancelled only by Stop.
        /// Once cancelled it stays cancelled, so Start and the keep-alive loop return early from
        /// then on.
        /// </summary>
        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly ServiceBrokerOptions options;
        private readonly SqlConnectionProvider connectionProvider;
        /// <summary>
        /// DoNothing until Start gets past the enabled check and the cancellation test, then Stop.
        /// Dispose invokes whichever delegate is current.
        /// </summary>
        private System.Action stopAction;
        /// <summary>
        /// Starts as a completed task, so Stop can wait on it even when Initialize threw and the
        /// loop was never launched.
        /// </summary>
        private Task keepAliveTask;
        private readonly TimingOptions timingOptions;
        private bool isDisposed;

        internal static bool IsEnabled(SqlConnection connection)
        {
            return ServiceBrokerSql.IsServiceBrokerEnabled(connection);
        }

        internal ServiceBroker(ServiceBrokerOptions options, TimingOptions timingOptions, SqlConnectionProvider connectionProvider)
        {
            this.options = options;
            this.timingOptions = timingOptions;
            this.connectionProvider = connectionProvider;
            this.cancellationTokenSource = new CancellationTokenSource();
            this.stopAction = this.DoNothing;
            this.keepAliveTask = Task.CompletedTask;
        }

        /// <summary>
        /// Traces and throws when the current database has the broker disabled, before any dialog
        /// is created.
        /// </summary>
        private void CheckIfServiceBrokerEnabled(SqlConnection connection)
        {
            if (!ServiceBrokerSql.IsServiceBrokerEnabled(connection))
            {
                Diagnostics.DiagnosticUtility.Host.TraceErrorEvent($"SQL Service Broker is disabled in database." +
                    $" Name='{this.options.Name}'" +
                    $", Scope={this.options.Scope}" +
                    $", ServiceName={this.options.ServiceName}" +
                    $", QueueName={this.options.QueueName}");
                throw new InvalidOperationException("SQL Service Broker is disabled in database.");
            }
        }

        internal void Start()
        {
            // The connection wait and Initialize share one ReadCommitted transaction. The scope is
            // completed only when Initialize succeeds, so an early return or an exception leaves
            // the transaction uncommitted.
            using (TransactionScope scope = new TransactionScope(TransactionScopeOption.Required, new TransactionOptions() { IsolationLevel = IsolationLevel.ReadCommitted }))
            {
                // Retries every minute until a connection opens or the token is cancelled. .Result
                // blocks the calling thread, and an error rethrown by the wait arrives wrapped in
                // an AggregateException.
                using (SqlConnection connection = this.connectionProvider.WaitForConnectionAsync(this.cancellationTokenSource.Token, TimeSpan.FromMinutes(1)).Result)
                {
                    this.CheckIfServiceBrokerEnabled(connection);

                    // Returning here leaves the scope uncompleted, skips Initialize and keeps
                    // stopAction as DoNothing.
                    if (this.cancellationTokenSource.IsCancellationRequested)
                    {
                        return;
                    }

                    // Set before Initialize so that Dispose still runs Stop, and drops the
                    // endpoint, even when Initialize throws.
                    this.stopAction = this.Stop;

                    try
                    {
                        this.dialogHandle = ServiceBrokerSql.Initialize(connection, this.options.Name, this.options.Scope, this.options.ServiceName, this.options.QueueName, this.options.Contract);
                    }
                    catch (Exception ex)
                    {
                        Diagnostics.DiagnosticUtility.Host.TraceException($"Failed to initialize ServiceBroker." +
                            $" Name='{this.options.Name}'" +
                            $", Scope={this.options.Scope}" +
                            $", ServiceName={this.options.ServiceName}" +
                            $", QueueName={this.options.QueueName}", ex);
                        // Rethrown after tracing. The scope stays uncompleted and no keep-alive
                        // loop is started.
                        throw;
                    }
                }

                scope.Complete();
            }

            // Launched after the transaction scope has been disposed, so keep-alive calls run
            // outside the initialization transaction.
            this.keepAliveTask = Task.Factory.StartNew(this.KeepAliveThread);
        }

        /// <summary>
        /// Each pass sends one keep-alive on a fresh connection and logs any failure without
        /// rethrowing it. It then waits KeepAliveInterval and schedules the next pass as a
        /// continuation, so the loop ends only through cancellation.
        /// </summary>
        private async Task KeepAliveThread()
        {
            // After Stop cancels, the pending continuation still calls in once more and returns
            // here.
            if (this.cancellationTokenSource.IsCancellationRequested)
            {
                return;
            }

            try
            {
                using (SqlConnection connection = this.connectionProvider.Create())
                {
                    ServiceBrokerSql.KeepDialogAlive(connection, this.dialogHandle);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.DiagnosticUtility.Host.TraceException($"Failed to keep alive ServiceBroker." +
                    $" Name='{this.options.Name}'" +
                    $", Scope={this.options.Scope}" +
                    $", ServiceName={this.options.ServiceName}" +
                    $", QueueName={this.options.QueueName}", ex);
            }

            try
            {
                // Cancelling the token ends the delay early. The continuation runs either way, and
                // the next pass exits at the check at the top.
                await Task.Delay(this.timingOptions.KeepAliveInterval, this.cancellationTokenSource.Token)
                    .ContinueWith(t => this.KeepAliveThread())
                    .ConfigureAwait(false);
            }
            catch (TaskCanceledException)
            {
                // Exception intentionally suppressed.
            }
        }

        /// <summary>
        /// Uses the configured MessageType, which is the type GetMessagesAsync filters on when
        /// receiving.
        /// </summary>
        public void SendMessage(SqlConnection connection, string sender, string target, string scope, byte[] message)
        {
            this.SendMessage(connection, sender, target, scope, this.options.MessageType, message);
        }

        /// <summary>
        /// Failures are traced and swallowed, so a caller gets no exception when a send fails.
        /// </summary>
        internal void SendMessage(SqlConnection connection, string sender, string target, string scope, string messageType, byte[] message)
        {
            try
            {
                ServiceBrokerSql.SendMessage(connection, sender, target, scope, messageType, message);
            }
            catch (Exception ex)
            {
                Diagnostics.DiagnosticUtility.Host.TraceException($"Failed to send messages on ServiceBroker." +
                    $" From name='{this.options.Name}'" +
                    $", to name='{target}'" +
                    $", from scope={this.options.Scope}" +
                    $", to scope='{scope}'" +
                    $", ServiceName={this.options.ServiceName}" +
                    $", QueueName={this.options.QueueName}", ex);
            }
        }

        /// <summary>
        /// Receives up to top messages, waiting at most timeout, and returns only rows whose type
        /// equals the configured MessageType and whose body is not null; other received rows are
        /// dropped. Either the caller's token or Stop cancels the wait. An empty array comes back
        /// when nothing arrived or the wait was cancelled. Failures are traced and rethrown only
        /// when no cancellation was requested.
        /// </summary>
        internal async Task<IEnumerable<EngineEventNotificationMessage>> GetMessagesAsync(SqlConnection connection, int top, TimeSpan timeout, CancellationToken cancellationToken)
        {
            // Fires when either token does, and is disposed in the finally block.
            var internalCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, this.cancellationTokenSource.Token);
            
            try
            {
                using (var reader = await ServiceBrokerSql.ReceiveTopMessagesAsync(connection, top, timeout, this.dialogHandle, this.options.QueueName, internalCancellationTokenSource.Token))
                {
                    if (reader != null && reader.HasRows)
                    {
                        // A capacity of top fits the largest possible batch; filtering may leave
                        // the list shorter.
                        var result = new List<EngineEventNotificationMessage>(top);

                        // Stops reading on cancellation and returns whatever was collected so far.
                        while (!internalCancellationTokenSource.IsCancellationRequested && reader.Read())
                        {
                            var conversationHandle = reader.GetSqlGuid(reader.GetOrdinal("conversation_handle")).Value;
                            var messageTypeName = reader.GetSqlString(reader.GetOrdinal("message_type_name")).Value;
                            var enqueueTime = reader.GetSqlDateTime(reader.GetOrdinal("message_enqueue_time")).Value;
                            var messageBody = reader.GetSqlBinary(reader.GetOrdinal("message_body"));

                            if (messageTypeName == this.options.MessageType && !messageBody.IsNull)
                            {
                                result.Add(new EngineEventNotificationMessage(conversationHandle, enqueueTime, messageBody.Value));
                            }
                        }

                        return result;
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception that follows a cancellation is swallowed, and the method falls
                // through to return the empty array.
                if (!internalCancellationTokenSource.IsCancellationRequested)
                {
                    Diagnostics.DiagnosticUtility.Host.TraceException($"Failed to receive messages from ServiceBroker." +
                    $" Name='{this.options.Name}'" +
                    $", Scope={this.options.Scope}" +
                    $", ServiceName={this.options.ServiceName}" +
                    $", QueueName={this.options.QueueName}", ex);

                    throw;
                }
            }
            finally
            {
                internalCancellationTokenSource.Dispose();
            }

            return new EngineEventNotificationMessage[0];
        }

        /// <summary>
        /// Creates a fresh dialog on the given connection and replaces the handle used by
        /// keep-alive and receive. Errors are traced and rethrown.
        /// </summary>
        internal void Renew(SqlConnection connection)
        {
            try
            {
                this.dialogHandle = ServiceBrokerSql.Restart(connection, this.options.Name, this.options.Scope, this.options.ServiceName, this.options.QueueName, this.options.Contract);
            }
            catch (Exception ex)
            {
                Diagnostics.DiagnosticUtility.Host.TraceException($"Failed to renew ServiceBroker." +
                    $" Name='{this.options.Name}'" +
                    $", Scope={this.options.Scope}" +
                    $", ServiceName={this.options.ServiceName}" +
                    $", QueueName={this.options.QueueName}", ex);
                throw;
            }
        }

        private void DoNothing()
        {
            // do nothing
        }

        /// <summary>
        /// Cancels first so the keep-alive loop and pending receives stop, waits for the loop, then
        /// drops the endpoint on a new connection. Cleanup failures are only traced.
        /// </summary>
        private void Stop()
        {
            this.cancellationTokenSource.Cancel();

            this.keepAliveTask.Wait();

            try
            {
                using (SqlConnection connection = this.connectionProvider.Create())
                {
                    ServiceBrokerSql.Dispose(connection, this.options.Name, this.options.Scope);
                }
            }
            catch (Exception ex)
            {
                Diagnostics.DiagnosticUtility.Host.TraceException($"Failed to properly dispose ServiceBroker." +
                    $" Name='{this.options.Name}'" +
                    $", Scope={this.options.Scope}" +
                    $", ServiceName={this.options.ServiceName}" +
                    $", QueueName={this.options.QueueName}", ex);
            }
        }

        /// <summary>
        /// isDisposed ensures that repeated Dispose calls run stopAction at most once.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    this.stopAction.Invoke();
                }

                isDisposed = true;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
        }
    }
}
