/*
 * Delivers notification messages to in-process subscribers and, unless running local-only, also
 * sends them through a SQL Server Service Broker and raises messages received from the broker on
 * the same Receive event. The constructor chooses the notify path; in the remote case it starts
 * the broker and a long-running receive loop that reconnects after connection failures and passes
 * each received batch to deserialization and dispatch. Both local and received messages end in
 * OnReceive, which keeps handler exceptions away from the caller. Dispose cancels the loop, blocks
 * until the loop signals that it has finished, and only then disposes the broker.
 */
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Notifications.Sql
{
    internal sealed class SqlServiceBrokerNotificationService : INotificationService, IDisposable
    {
        private static readonly string scope;
        private static readonly Func<Guid> getInstanceId;

        private readonly CancellationTokenSource cancellationTokenSource;
        private readonly Task receiveThread;
        /// <summary>
        /// Signaled whenever no receive loop is running. Dispose waits on it before disposing the
        /// broker.
        /// </summary>
        private readonly ManualResetEvent receiveThreadFinishedSignal;

        private readonly ServiceBroker serviceBroker;
        private readonly ServiceBrokerOptions serviceBrokerOptions;

        private readonly IMissedMessagesBehavior missedMessagesBehavior;
        private readonly TimingOptions timingOptions;
        private readonly Action<NotificationMessage> notifyDelegate;

        private bool isDisposed;


        /// <summary>
        /// Runs once, before the type is first used, and reads the notifications configuration
        /// section, so that section must be present. If InstanceId parses as a Guid, every call to
        /// getInstanceId returns that same value. Otherwise each call returns a new Guid.
        /// </summary>
        static SqlServiceBrokerNotificationService()
        {
            var section = (NotificationServiceConfigurationSection)ConfigurationManager.GetSection("sequence.engine/notifications");
            scope = section.Scope;
            if (Guid.TryParse(section.Parameters["InstanceId"], out var instanceId))
            {
                getInstanceId = () => instanceId;
            }
            else
            {
                getInstanceId = Guid.NewGuid;
            }
        }

        internal SqlServiceBrokerNotificationService(ServiceBrokerOptions serviceBrokerOptions, TimingOptions timingOptions, NotificationMissedMessagesBehaviorType connectivityBehaviorType, bool localOnly)
        {
            this.serviceBrokerOptions = serviceBrokerOptions;
            this.timingOptions = timingOptions;

            // In local-only mode the broker never connects, so the database's connection string (which may name no SQL
            // Server database, e.g. the system database's stand-in) is not read.
            serviceBroker = new ServiceBroker(serviceBrokerOptions, timingOptions, localOnly ? null : SqlConnectionProvider.DefaultConnection);

            // Any value other than IgnoreMissedMessages, including undefined enum values, falls
            // back to preserving missed messages.
            switch (connectivityBehaviorType)
            {                
                case NotificationMissedMessagesBehaviorType.IgnoreMissedMessages:
                    missedMessagesBehavior = new IgnoreMissedMessagesBehavior(serviceBroker);
                    break;
                case NotificationMissedMessagesBehaviorType.PreserveMissedMessages:
                default:
                    missedMessagesBehavior = new PreserveMissedMessagesBehavior();
                    break;
            }
			
            cancellationTokenSource = new CancellationTokenSource();
            // Starts signaled because in local-only mode no loop ever resets it, so Dispose's
            // WaitOne returns at once.
            receiveThreadFinishedSignal = new ManualResetEvent(initialState: true);

            if (localOnly)
            {
                notifyDelegate = NotifyLocal;
                receiveThread = Task.CompletedTask;
            }
            else
            {
                // The broker is started before the receive loop that reads from it.
                serviceBroker.Start();

                notifyDelegate = NotifyLocalAndRemote;
                // ReceiveThread is async void, so this task completes at the loop's first await
                // rather than when the loop ends. The end of the loop is tracked through
                // receiveThreadFinishedSignal instead.
                receiveThread = Task.Factory.StartNew(ReceiveThread, TaskCreationOptions.LongRunning);
            }
        }

        public void Notify(NotificationMessage message)
        {
            notifyDelegate(message);
        }

        private void NotifyLocalAndRemote(NotificationMessage message)
        {
            // Defaults the sender to this broker's own name, so ProcessReceivedMessage classifies
            // a copy of this message received from the broker as Local.
            message.SenderName = message.SenderName ?? serviceBrokerOptions.Name;
            // Local subscribers run before the send. If NotifyRemote throws, they have already
            // been notified and the exception reaches the caller of Notify.
            NotifyLocal(message);
            NotifyRemote(message);
        }

        private void NotifyLocal(NotificationMessage message)
        {
            OnReceive(new NotificationEventArgs(NotificationMessageOrigination.Local, message));
        }

        private void NotifyRemote(NotificationMessage message)
        {
            // Suppress keeps the broker send out of any ambient transaction the caller has, so
            // rolling that transaction back does not undo the send.
            using (var scope = new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
            {
                using (var connection = SqlConnectionProvider.SendConnection.Create())
                {
                    serviceBroker.SendMessage(connection, message.SenderName, message.RecepientName, message.Scope, MessageSerializer.Serialize(message));
                }

                scope.Complete();
            }
        }

        private async void ReceiveThread()
        {
            // Marks the loop as running until the finally block signals again.
            receiveThreadFinishedSignal.Reset();
            try
            {
                while (!cancellationTokenSource.IsCancellationRequested)
                {
                    // Waits asynchronously until a receive connection is obtained. Cancellation
                    // ends this wait with the OperationCanceledException handled below.
                    using (var connection = await SqlConnectionProvider.ReceiveConnection.WaitForConnectionAsync(cancellationTokenSource.Token, timingOptions.ReconnectionInterval))
                    {
                        while (!cancellationTokenSource.IsCancellationRequested)
                        {
                            IEnumerable<EngineEventNotificationMessage> receivedMessages;
                            try
                            {
                                // Called before every receive, not only after a reconnect, so the
                                // behavior sees the connection on each pass.
                                missedMessagesBehavior.ConnectionOpened(connection);
                                receivedMessages = await serviceBroker.GetMessagesAsync(connection, 1000, timingOptions.ReceiveMessagesTimeout, cancellationTokenSource.Token);
                            }
                            catch (Exception exception)
                            {
                                // Exceptions for which IsCatchableExceptionType returns false are
                                // rethrown and end the loop. All others count as a lost
                                // connection: drop it, tell the missed-message behavior, and
                                // reconnect in the outer loop.
                                if (!exception.IsCatchableExceptionType())
                                {
                                    throw;
                                }
                                // A catchable failure while disposing the broken connection is
                                // ignored so the reconnect can still go ahead.
                                try
                                {
                                    connection.Dispose();
                                }
                                catch (Exception e)
                                {
                                    if (!e.IsCatchableExceptionType())
                                    {
                                        throw;
                                    }
                                }
                                missedMessagesBehavior.ConnectionLost();
                                // Leaves the inner loop; the outer using disposes the connection
                                // again, and the outer loop then obtains a new one unless
                                // cancellation was requested.
                                break;
                            }
                            ProcessReceivedMessages(receivedMessages);
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (cancellationTokenSource.IsCancellationRequested)
            {
                // Disposal cancelled a pending wait; the loop ends normally.
            }
            finally
            {
                receiveThreadFinishedSignal.Set();
            }
        }

        private void ProcessReceivedMessages(IEnumerable<EngineEventNotificationMessage> receivedMessages)
        {
            foreach (var receivedMessage in receivedMessages)
            {
                // Checked before each message so a large batch does not hold up disposal. The rest
                // of the batch is dropped.
                if (cancellationTokenSource.IsCancellationRequested)
                {
                    return;
                }
                ProcessReceivedMessage(receivedMessage);
            }
        }

        private void ProcessReceivedMessage(EngineEventNotificationMessage receivedMessage)
        {
            switch (receivedMessage)
            {
                // Null entries in a batch are skipped without raising an event.
                case null:
                    {
                        break;
                    }
                default:
                    {
                        NotificationMessage notificationMessage;
                        try
                        {
                            notificationMessage = MessageSerializer.Deserialize(receivedMessage.Content);
                        }
                        catch (Exception exception)
                        {
                            // A message that fails to deserialize is traced and skipped, and the
                            // loop carries on with the rest of the batch.
                            Diagnostics.DiagnosticUtility.Host.TraceException("Notification deserialization error: " + exception.Message, exception);
                            return;
                        }
                        // With options Name "A", a message whose SenderName is "A" is raised as
                        // Local, while one from "B" or with a null sender is raised as Remote.
                        NotificationMessageOrigination origination = (notificationMessage.SenderName == serviceBrokerOptions.Name) ? NotificationMessageOrigination.Local : NotificationMessageOrigination.Remote;
                        OnReceive(new NotificationEventArgs(origination, notificationMessage));
                        break;
                    }
            }
        }

        private void OnReceive(NotificationEventArgs e)
        {
            try
            {
                // If a handler throws, the multicast invocation stops there and later handlers do
                // not run for this message. The exception is traced and not rethrown, so neither
                // Notify nor the receive loop fails because of it.
                Receive?.Invoke(this, e);
            }
            catch (Exception ex)
            {
                DiagnosticUtility.Host.TraceException("Receive event invokation error: " + ex.Message, ex);
            }
        }

        public event EventHandler<NotificationEventArgs> Receive;

        private void Dispose(bool disposing)
        {
            if (!isDisposed)
            {
                if (disposing)
                {
                    // Order matters: cancel first, then wait for the loop to finish, so the broker
                    // is not disposed while the loop may still be using it.
                    cancellationTokenSource.Cancel();
                    receiveThreadFinishedSignal.WaitOne();
                    serviceBroker.Dispose();
                }

                // Set even when disposing is false, so later calls do nothing.
                isDisposed = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in 'Dispose(bool disposing)' method
            Dispose(disposing: true);
        }
    }
}
