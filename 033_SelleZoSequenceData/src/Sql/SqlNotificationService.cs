/*
 * Sends engine notifications to local subscribers and, unless configured as local-only, to other
 * engine instances through a SQL Server Service Broker queue, service and activation procedure
 * created for each machine and instance. OnStarted reads the settings, opens a dedicated
 * connection, checks that the broker is enabled, creates the broker objects, drains the queue once
 * with a zero timeout, then starts a chain of asynchronous WAITFOR(RECEIVE) reads in which each
 * callback issues the next. Received bodies are deserialized into packs and raised through
 * Receive, marked Local or Remote by comparing the sender's instance id with this one. Outgoing
 * messages go to the spNS_Notify procedure on a separate pooled connection. A receive failure sets
 * errorState and calls Restart, which reconnects, rebuilds and reschedules itself on a timer if it
 * fails again; OnStopped cancels the pending read, sets stop and spins until Shutdown marks the
 * service stopped.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Transactions;
using System.Security;
using System.Collections.Generic;
using StackOverflowException = System.StackOverflowException;
using OutOfMemoryException = System.OutOfMemoryException;
using ThreadAbortException = System.Threading.ThreadAbortException;
using AccessViolationException = System.AccessViolationException;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Data.Utility;

namespace SelleZo.Sequence.Data.Sql
{
    sealed class SqlNotificationService : WorkflowEngineService, INotificationService
    {
        /// <summary>
        /// Exception types that IsCatchableExceptionType refuses to swallow; all but the security
        /// type are compared by exact type, so their subclasses still count as catchable.
        /// </summary>
        private static readonly Type AccessViolationType = typeof(AccessViolationException);
        private static readonly Type StackOverflowType = typeof(StackOverflowException);
        private static readonly Type OutOfMemoryType = typeof(OutOfMemoryException);
        private static readonly Type ThreadAbortType = typeof(ThreadAbortException);
        private static readonly Type NullReferenceType = typeof(NullReferenceException);
        private static readonly Type SecurityType = typeof(SecurityException);
        private static readonly Type SqlType = typeof(SqlException);
        /// <summary>
        /// Message type the service contract accepts and the only type whose rows
        /// ProcessNotificationResults deserializes; every other type received ends the current
        /// conversation instead.
        /// </summary>
        private static readonly String NotificationMessageTypeName = @"http://sellezo.com/sequence/Notifications/EngineEventNotification";

        /// <summary>
        /// In milliseconds, so 60000: the WAITFOR timeout of each asynchronous receive and also the
        /// delay before a failed Restart runs again.
        /// </summary>
        private readonly int defaultWaitforTimeout = 1000 * 60; // default to 60s

        /// <summary>
        /// Either parsed from the InstanceId setting or new on every start; it is part of the queue
        /// and procedure names and is stamped on outgoing packs so that echoes of this instance's
        /// own messages are reported as Local.
        /// </summary>
        private Guid instanceId;

        /// <summary>
        /// One connection and one command are shared by the synchronous drain, the asynchronous
        /// receive chain, Restart and Shutdown, which is why every change to them from the stop
        /// path happens under lock(this).
        /// </summary>
        private SqlConnection connection;
        private SqlCommand command;
        private SqlParameter conversationGuidParam;
        private string scope;
        private string queueName;
        private string escapedQueueName;
        private string sprocName;
        private string receiveQuery;
        /// <summary>
        /// Handle of the dialog that this service opens to itself; it is written into the
        /// conversation timer statement.
        /// </summary>
        private string dialogHandle;
        private string beginConversationQuery;
        private string endConversationQuery;
        private string concatQuery;
        /// <summary>
        /// Set only by Restart after a failure; OnStopped disposes it while in error state so that
        /// no retry runs after shutdown.
        /// </summary>
        private Timer retryTimer;
        private SqlParameter timeoutParam;
        /// <summary>
        /// True from a receive failure until Restart succeeds; while it is set OnStopped cannot
        /// wait for a callback and calls Shutdown itself, and Shutdown leaves the server objects in
        /// place.
        /// </summary>
        private bool errorState;
        private bool serviceQueueCreated;
        private bool started;
        private bool stopped;
        /// <summary>
        /// Request flag set by OnStopped; stopped is set only by Shutdown and is what the spin loop
        /// in OnStopped waits for.
        /// </summary>
        private bool stop;

        private bool enabled;
        private bool localNotificationsOnly;

        internal SqlNotificationService()
        {
            // Intentionally left without any particular impl
        }

        /// <summary>
        /// Raised on the calling thread for local sends and on the receive callback's thread, or
        /// OnStarted's thread during the first drain, for broker messages.
        /// </summary>
        public event EventHandler<NotificationEventArgs> Receive;

        protected internal override void OnStarted()
        {
            base.OnStarted();

            // The service is enabled, scoped and restricted to local delivery by these settings;
            // OnStopped reads them again to decide whether to tear anything down.
            var notifConfig = ConfigUtil.GetNotifications();
            enabled = notifConfig.Enabled;
            localNotificationsOnly = notifConfig.LocalOnly;
            scope = notifConfig.Scope;

            // Retrieve the instance ID.
            if (!String.IsNullOrEmpty(notifConfig.Parameters["InstanceId"]))
                instanceId = new Guid(notifConfig.Parameters["InstanceId"]);
            else
                instanceId = Guid.NewGuid();

            // Both early returns leave started false, so OnStopped then does nothing.
            if (!enabled)
                return;

            // do not initialize additional services, if only local notifications are raised
            if (localNotificationsOnly)
                return;

            var machineName = Environment.MachineName;

            // Initialize service broker objects and background thread.
            queueName = String.Format("SqNotificationQueue{0}-{1}-{2:B}", scope, machineName, instanceId);
            // The B format wraps the Guid in braces; the procedure name leaves out the scope the
            // queue name carries.
            sprocName = String.Format("SqNotificationSp-{0}-{1:B}", machineName, instanceId);

            // Brackets the name for use as an identifier, e.g. a]b becomes [a]]b].
            escapedQueueName = FixupDatabaseObjectName(queueName);

            // Asynchronous processing is needed for BeginExecuteReader; pooling is off so this
            // long-lived receive connection is not handed back to a pool.
            SqlConnectionStringBuilder connectionString = GetConnectionString(true, false);
            connection = new SqlConnection(connectionString.ConnectionString);
            connection.Open();

            command = new SqlCommand();
            command.Connection = connection;
            command.CommandText = "select is_broker_enabled from sys.databases where database_id=db_id()";
            // Without Service Broker none of the queue objects can work, so the connection is
            // closed and startup fails.
            if (!(bool)command.ExecuteScalar())
            {
                connection.Close();
                throw DbThrowUtil.SqlDatabaseBrokerDisabled();
            }

            // Created here but not yet added; ProcessNotificationResults adds it once a received
            // message leaves a conversation to end.
            conversationGuidParam = new SqlParameter
            {
                ParameterName = "@p1",
                SqlDbType = SqlDbType.UniqueIdentifier
            };

            // Starts at 0 so the first, synchronous drain returns at once when the queue is empty.
            timeoutParam = new SqlParameter
            {
                ParameterName = "@p2",
                SqlDbType = SqlDbType.Int,
                Value = 0
            };

            command.Parameters.Add(timeoutParam);

            try
            {
                // At most one message per read; the body is cast to XML so that column 2 can be
                // read with GetSqlXml.
                receiveQuery = "WAITFOR(RECEIVE TOP (1) message_type_name, conversation_handle, cast(message_body AS XML) as message_body from " +
                    escapedQueueName + "), TIMEOUT @p2;";

                // Must be bracketed before CreateQueueAndService builds its statements from it.
                sprocName = FixupDatabaseObjectName(sprocName);

                // Order matters: the objects must exist before the drain, and the timeout is
                // raised to 60 s only for the asynchronous reads that follow.
                CreateQueueAndService(false);
                SynchronouslyQueryServiceBrokerQueue();
                timeoutParam.Value = defaultWaitforTimeout;
                AsynchronouslyQueryServiceBrokerQueue();
            }
            catch (Exception e)
            {
                // Fatal types propagate; anything else tears down via Shutdown, yet started is
                // still set, so OnStopped later runs its stop path.
                if (!IsCatchableExceptionType(e))
                    throw;

                Shutdown();
            }

            started = true;
        }

        protected internal override void OnStopped()
        {
            base.OnStopped();

            if (!started)
                return;

            var notifConfig = ConfigUtil.GetNotifications();
            enabled = notifConfig.Enabled;
            localNotificationsOnly = notifConfig.LocalOnly;

            if (!enabled)
                return;

            // do not shutdown any service, if only local notifications are raised (no listeners)
            if (localNotificationsOnly)
                return;

            // Signal to stop schedule thread.
            lock (this)
            {
                try
                {
                    // Cancelling aborts the pending WAITFOR so the receive callback ends early,
                    // sees stop and calls Shutdown; a failure of Cancel itself is ignored.
                    command.Cancel();
                }
                catch (Exception e)
                {
                    if (!IsCatchableExceptionType(e))
                        throw;
                }

                stop = true;
            }

            // Spin until it is detected as being stopped or there is a Receive error and it has transitioned to error state.
            while (true)
            {
                // Exits once Shutdown has run on any thread; in error state no receive callback is
                // pending, so the retry timer is disposed and Shutdown is called here.
                lock (this)
                {
                    if (stopped)
                    {
                        break;
                    }
                    else if (errorState)
                    {
                        Timer rt = retryTimer;
                        retryTimer = null;
                        if (rt != null)
                        {
                            rt.Dispose();
                        }
                        Shutdown();
                    }
                }

                // Yields the rest of the time slice between checks instead of blocking.
                Thread.Sleep(0);
            }
        }

        /// <summary>
        /// Local subscribers are raised synchronously before the remote send begins; a null message
        /// throws and a disabled service sends nothing.
        /// </summary>
        public void Notify(NotificationMessage message)
        {
            Guard.ArgumentNotNull("message", message);

            if (!enabled)
                return;

            NotifyLocalService(message);
            NotifyRemoteServices( message);            
        }

        protected internal override void Initialize(NameValueCollection config)
        {
            base.Initialize(config);
        }

        void NotifyLocalService(NotificationMessage message)
        {
            var e = new NotificationEventArgs(NotificationMessageOrigination.Local, message);
            OnReceive(e);
        }

        /// <summary>
        /// The pack carries this instance's id so receivers can tell whether it came from
        /// themselves.
        /// </summary>
        void NotifyRemoteServices(NotificationMessage message)
        {
            if (localNotificationsOnly)
                return;

            NotificationMessagePack pack = new NotificationMessagePack
            {
                InstanceId = instanceId,
                Message = message
            };

            AsynchronouslyNotifyRemoteServices(pack);
        }

        void OnReceive(NotificationMessagePack pack)
        {
            if (Receive != null)
            {
                // A pack stamped with this instance's own id is reported as Local, any other id as
                // Remote.
                var origination = pack.InstanceId == instanceId ? NotificationMessageOrigination.Local : NotificationMessageOrigination.Remote;
                OnReceive(new NotificationEventArgs(origination, pack.Message));
            }
        }

        /// <summary>
        /// A handler exception is logged, not rethrown, so neither Notify nor the receive chain
        /// fails; by multicast delegate rules later handlers in the list are then not called.
        /// </summary>
        void OnReceive(NotificationEventArgs e)
        {
            if (Receive != null)
            {
                try
                {
                    Receive(this, e);
                }
                catch (Exception ex)
                {
                    DiagnosticUtility.EventLog.LogError("Notification error: " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// In one transaction: creates the activation procedure, creates the queue and service if
        /// missing, opens a dialog from the service to itself, builds the receive batches and
        /// commits. The procedure drops the service, queue and itself once a DialogTimer message
        /// sits in the queue; since every receive batch restarts the 120 s conversation timer, that
        /// only happens when no receive has run for that long.
        /// </summary>
        void CreateQueueAndService(bool restart)
        {
            SqlCommand command = new SqlCommand();
            command.Connection = connection;

            // Doubles single quotes for use inside string literals, e.g. O'x becomes O''x.
            string quotedQueueName = queueName.Replace("'", "''");

            SqlTransaction t = null;

            try
            {
                t = connection.BeginTransaction();
                command.Transaction = t;

                // If the service and/or queue already exist, we'll restart in clean state by removing them.
                command.CommandText =
                    "CREATE PROCEDURE " + sprocName + " " + 
                    "AS " + 
                    "BEGIN " +
                        "BEGIN TRANSACTION; " +
                        // Protect against concurrent delete case by blocking on any outstanding conversations (they'd hold a Shared lock)
                        "RECEIVE TOP(0) conversation_handle FROM " + escapedQueueName + "; " +
                        // Even if there are DialogTimer messages winging their way to us, they won't be processed until we commit our txn, which this swallows.
                        "IF (SELECT COUNT(*) FROM " + escapedQueueName + " WHERE message_type_name = 'http://schemas.microsoft.com/SQL/ServiceBroker/DialogTimer') > 0 " + 
                        "BEGIN " +
                            "DROP SERVICE " + escapedQueueName + "; " +
                            "DROP QUEUE " + escapedQueueName + "; " +
                            "DROP PROCEDURE " + sprocName + "; " +
                        "END " +
                        "COMMIT TRANSACTION; " +
                    "END";

                // On first start a failure here, such as the procedure already existing, leaves
                // the method and the finally block rolls back.
                if (!restart) 
                {
                    // Drop the existing services and queue (which can be left around if the machine crashed).
                    command.ExecuteNonQuery();
                }
                else
                {
                    // On restart the procedure may still exist, so a failure is swallowed after
                    // rollback and a new transaction is opened for the remaining steps.
                    try
                    {
                        command.ExecuteNonQuery();
                    }
                    catch
                    {
                        try
                        {
                            // Rollback if the above failed, otherwise we'd have callers unhappy with open txns.
                            if (t != null)
                            {
                                t.Rollback();
                                t = null;
                            }
                        }
                        catch
                        {
                            throw;
                        }
                    }
                    if (t == null)
                    {
                        t = connection.BeginTransaction();
                        command.Transaction = t;
                    }
                }

                // Create service and queue.
                command.CommandText =
                    "IF OBJECT_ID('" + quotedQueueName + "') IS NULL " +
                    "BEGIN " +
                        "CREATE QUEUE " + escapedQueueName + " WITH ACTIVATION (PROCEDURE_NAME=" + sprocName + ", MAX_QUEUE_READERS=1, EXECUTE AS OWNER); " +
                    "END; " +
                    "IF (SELECT COUNT(*) FROM sys.services WHERE NAME='" + quotedQueueName + "') = 0 " +
                    "BEGIN " +
                        "CREATE SERVICE " + escapedQueueName + " ON QUEUE " + escapedQueueName + " ([" + NotificationMessageTypeName + "]); " +
                    "END; " +
                    "BEGIN DIALOG @dialog_handle " +
                    "FROM SERVICE " + escapedQueueName + " " +
                    "TO SERVICE '" + quotedQueueName + "' " +
                    "WITH ENCRYPTION = OFF";

                // The batch above creates the queue with this procedure as its single activation
                // reader, binds the service to the message type and begins a dialog to itself; the
                // handle comes back through this output parameter.
                SqlParameter dh = new SqlParameter();
                dh.ParameterName = "@dialog_handle";
                dh.DbType = System.Data.DbType.Guid;
                dh.Direction = ParameterDirection.Output;
                command.Parameters.Add(dh);
                command.ExecuteNonQuery();
                dialogHandle = ((Guid)dh.Value).ToString();

                // Build state machine queries.
                beginConversationQuery = "BEGIN CONVERSATION TIMER ('" + dialogHandle + "') TIMEOUT = 120; " + receiveQuery;
                // Sets the shared field command, not the local one, so the next receive restarts
                // the conversation timer; concatQuery is built from that same text.
                this.command.CommandText = beginConversationQuery;
                endConversationQuery = "END CONVERSATION @p1; ";
                concatQuery = endConversationQuery + this.command.CommandText;
                t.Commit();
                t = null;

                // Later lets Restart rebuild the objects and Shutdown drop them.
                serviceQueueCreated = true;
            }
            finally
            {
                // Reached with a live transaction only when a step failed before Commit.
                if (t != null)
                {
                    try
                    {
                        t.Rollback();
                        t = null;
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Runs the shared command with whatever timeout is set, which is 0 at startup and in
        /// Restart, so leftover messages are handled before the asynchronous chain begins.
        /// </summary>
        void SynchronouslyQueryServiceBrokerQueue()
        {
            using (SqlDataReader reader = command.ExecuteReader())
            {
                ProcessNotificationResults(reader);
            }
        }

        /// <summary>
        /// Only one read is pending at a time; the callback issues the next one.
        /// </summary>
        void AsynchronouslyQueryServiceBrokerQueue()
        {
            AsyncCallback asyncCallback = new AsyncCallback(QueryServiceBrokerQueueAsyncResultCallback);
            command.BeginExecuteReader(asyncCallback, null);
        }

        /// <summary>
        /// After each completed read the next one is issued unless stop is set. A failure while
        /// stopping, such as the one Cancel causes, goes to Shutdown; any other sets errorState and
        /// restarts at once on this thread.
        /// </summary>
        void QueryServiceBrokerQueueAsyncResultCallback(IAsyncResult asyncResult)
        {
            try
            {
                using (SqlDataReader reader = command.EndExecuteReader(asyncResult))
                {
                    ProcessNotificationResults(reader);
                }

                // See whether or not we should stop processing messages.
                if (!stop)
                {
                    AsynchronouslyQueryServiceBrokerQueue();
                }
                else
                {
                    Shutdown();
                }
            }
            catch (Exception e)
            {
                // Fatal types are rethrown on the thread-pool thread.
                if (!IsCatchableExceptionType(e))
                    throw;

                // If there was an error during the receive operation, a scheduled restart needs to be setup.
                // There might be no async thread to pick this up, so we need to do it now.

                if (stop)
                { 
                    Shutdown();
                }
                else
                {
                    this.errorState = true;
                    Restart(null);
                }
            }
        }

        /// <summary>
        /// Uses its own pooled connection and suppresses any ambient transaction so the send is not
        /// enlisted in the caller's work; the command is passed as async state so the callback can
        /// end it and close its connection.
        /// </summary>
        void AsynchronouslyNotifyRemoteServices(NotificationMessagePack pack)
        {
            using (TransactionScope transaction = new TransactionScope(TransactionScopeOption.Suppress))
            {
                SqlConnection connection = new SqlConnection(GetConnectionString(true, true).ConnectionString);
                SqlCommand command = new SqlCommand();

                connection.Open();

                command.Connection = connection;
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "spNS_Notify";

                SqlParameter fromServiceParam = new SqlParameter();
                fromServiceParam.ParameterName = "@fromService";
                fromServiceParam.SqlDbType = SqlDbType.NVarChar;
                fromServiceParam.Size = 255;
                // The sender is identified by the unbracketed queue name.
                fromServiceParam.Value = queueName;
                command.Parameters.Add(fromServiceParam);

                SqlParameter notificationParam = new SqlParameter();
                notificationParam.ParameterName = "@notification";
                notificationParam.SqlDbType = SqlDbType.Xml;
                notificationParam.Value = SerializeMessagePack(pack);
                command.Parameters.Add(notificationParam);

                // @scope is added only when the message has a scope.
                if (pack.Message.Scope != null)
                {
                    SqlParameter scopeParam = new SqlParameter();
                    scopeParam.ParameterName = "@scope";
                    scopeParam.SqlDbType = SqlDbType.NVarChar;
                    scopeParam.Size = 100;
                    scopeParam.Value = pack.Message.Scope;
                    command.Parameters.Add(scopeParam);
                }

                AsyncCallback callback = new AsyncCallback(NotifyRemoteServicesAsyncResultCallback);
                command.BeginExecuteNonQuery(callback, command);

                transaction.Complete();
            }
        }

        /// <summary>
        /// The connection opened for the send is closed whether or not it succeeded.
        /// </summary>
        void NotifyRemoteServicesAsyncResultCallback(IAsyncResult asyncResult)
        {
            SqlCommand command = (SqlCommand)asyncResult.AsyncState;

            try
            {
                command.EndExecuteNonQuery(asyncResult);
            }
            catch (Exception e)
            {
                // Nothing waits on this callback, so a failed notify is logged here instead of
                // thrown on the thread pool.
                if (!IsCatchableExceptionType(e))
                    throw;

                DiagnosticUtility.EventLog.LogError("Notification error: " + e.Message, e);
            }
            finally
            {
                command.Connection.Close();
            }
        }

        void ProcessNotificationResults(SqlDataReader reader)
        {
            Guid finishedConversationHandle = Guid.Empty;

            try
            {
                // When stopping, rows are not read or raised, but the finally block still resets
                // the command.
                if (!stop)
                {
                    List<NotificationMessagePack> packs = new List<NotificationMessagePack>();

                    while (reader.Read())
                    {
                        String messageTypeName = reader.GetString(0);
                        finishedConversationHandle = reader.GetGuid(1);

                        if (String.Compare(messageTypeName, NotificationMessageTypeName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            SqlXml messageBody = reader.GetSqlXml(2);

                            if (messageBody != null)
                            {
                                // Bodies are turned back into packs with the same serializer that
                                // wrote them.
                                NotificationMessagePack pack = DeserializeMessagePack(messageBody.Value);
                                packs.Add(pack);
                            }
                        }
                        else
                        {
                            // This is an error or close conversation message, so don't stay with the conversation anymore.
                            finishedConversationHandle = Guid.Empty;
                        }
                    }

                    // Handlers run after the read loop, while the reader is still open in the
                    // caller.
                    foreach (NotificationMessagePack pack in packs)
                    {
                        OnReceive(pack);
                    }
                }
            }
            finally
            {
                if (finishedConversationHandle == Guid.Empty)
                {
                        // Falls back to the plain receive if the timer batch was never built, and
                        // removes @p1 when no conversation needs ending.
                        command.CommandText = beginConversationQuery ?? receiveQuery;

                        // We might have previously had a conversation active, so clean up parameters in that case.
                        if (command.Parameters.Count > 1)
                        {
                            command.Parameters.Remove(conversationGuidParam);
                        }
                }
                else
                {
                    // Adds @p1 only if it is missing, so the count stays at 2.
                    command.CommandText = concatQuery;
                    conversationGuidParam.Value = finishedConversationHandle;
                    if (command.Parameters.Count == 1)
                    {
                        command.Parameters.Add(conversationGuidParam);
                    }
                }
            }
        }

        /// <summary>
        /// Has the TimerCallback signature so the retry timer can call it. Every step is skipped
        /// once stop is set; the object rebuild runs only if the objects were created before, and
        /// its failure is ignored. Success drains the queue, restarts the chain and clears
        /// errorState; any other failure closes the connection and schedules one more attempt.
        /// </summary>
        void Restart(Object unused)
        {
            try
            {
                // Reopen connection and reissue query.
                lock (this)
                {
                    if (!stop)
                    {
                        try
                        {
                            connection.Close();
                        }
                        catch (Exception e)
                        {
                            if (!IsCatchableExceptionType(e))
                                throw;
                        }
                    }
                }

                lock (this)
                {
                    if (!stop)
                    {
                        connection.Open();
                    }
                }

                if (!stop && serviceQueueCreated)
                {
                    try
                    {
                        CreateQueueAndService(true);
                    }
                    catch (Exception e)
                    {
                        if (!IsCatchableExceptionType(e))
                            throw;
                    }
                }

                lock (this)
                {
                    if (!stop)
                    {
                        // Same order as in OnStarted: a zero-timeout drain first, then the 60 s
                        // asynchronous chain.
                        timeoutParam.Value = 0;
                        SynchronouslyQueryServiceBrokerQueue();
                        timeoutParam.Value = defaultWaitforTimeout;
                        AsynchronouslyQueryServiceBrokerQueue();
                        errorState = false;
                        retryTimer = null;
                    }
                }

                // A stop requested during the restart is finished here because no callback may be
                // pending.
                if (stop)
                {
                    Shutdown();
                }
            }
            catch (Exception e)
            {
                if (!IsCatchableExceptionType(e))
                    throw;

                try
                {
                    connection.Close();
                }
                catch (Exception e2)
                {
                    if (!IsCatchableExceptionType(e2))
                        throw;
                }

                if (!stop)
                {
                    // Period -1 makes the timer fire once, 60 s later; the next failure creates a
                    // new one.
                    retryTimer = new Timer(new TimerCallback(Restart), null, this.defaultWaitforTimeout, -1);
                }
            }
        }

        /// <summary>
        /// While the connection is usable it ends any pending conversation, then drops the broker
        /// objects unless in error state; stopped is set and the connection disposed even if those
        /// steps throw.
        /// </summary>
        void Shutdown()
        {
            // Cleanup server objects and connection.
            lock (this)
            {
                try
                {
                    if (connection.State != ConnectionState.Closed
                        && connection.State != ConnectionState.Broken)
                    {
                        if (command.Parameters.Count > 1)
                        {
                            try
                            {
                                // Do a one off 'End Conversation' to wrap up the backlog of enqueued end messages.
                                command.CommandText = endConversationQuery;
                                // @p2 is removed because the END CONVERSATION batch uses only @p1.
                                command.Parameters.Remove(timeoutParam);
                                command.ExecuteNonQuery();
                            }
                            catch (Exception e2)
                            {
                                if (!IsCatchableExceptionType(e2))
                                    throw;
                            }
                        }

                        // In error state the objects are left for the activation procedure, which
                        // drops them once a DialogTimer message reaches the queue.
                        if (this.serviceQueueCreated && !this.errorState)
                        {
                            command.CommandText =
                                "BEGIN TRANSACTION; " +
                                "DROP SERVICE " + escapedQueueName + "; " +
                                "DROP QUEUE " + escapedQueueName + "; " +
                                "DROP PROCEDURE " + sprocName + "; " +
                                "COMMIT TRANSACTION;";
                            try
                            {
                                command.ExecuteNonQuery();
                            }
                            catch (Exception e)
                            {
                                if (!IsCatchableExceptionType(e))
                                    throw;
                            }
                        }
                    }
                }
                finally
                {
                    stopped = true;
                    connection.Dispose();
                }
            }
        }

        /// <summary>
        /// The serialized XML bytes are decoded as UTF-8 into the string sent as the xml parameter;
        /// DeserializeMessagePack reverses this.
        /// </summary>
        string SerializeMessagePack(NotificationMessagePack pack)
        {
            using (var stream = new MemoryStream())
            {
                var serializer = new NetDataContractSerializer();
                serializer.Serialize(stream, pack);
                stream.Flush();
                stream.Position = 0;

                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        NotificationMessagePack DeserializeMessagePack(string xml)
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            {
                ms.Flush();
                ms.Position = 0;

                var serializer = new NetDataContractSerializer();
                return (NotificationMessagePack)serializer.Deserialize(ms);
            }
        }

        /// <summary>
        /// Takes the configured database connection string and sets asynchronous processing and
        /// pooling: the receive connection uses (true, false), the send connection (true, true).
        /// </summary>
        SqlConnectionStringBuilder GetConnectionString(bool async, bool pooling)
        {
            SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(ConfigUtil.GetDatabase().ConnectionString);
            builder["Asynchronous Processing"] = async;
            builder["Pooling"] = pooling;
            return builder;
        }

        /// <summary>
        /// Null or empty names are returned unchanged.
        /// </summary>
        static string FixupDatabaseObjectName(String name)
        {
            if (!String.IsNullOrEmpty(name))
                return "[" + name.Replace("]", "]]") + "]";

            return name;
        }

        /// <summary>
        /// Returns false for the listed fatal types, for any SecurityException including
        /// subclasses, and for a SqlException unless its ErrorCode equals the one value tested;
        /// each catch site rethrows when this returns false, so a SqlException with any other
        /// ErrorCode propagates.
        /// </summary>
        static bool IsCatchableExceptionType(Exception e)
        {
            Type exceptionType = e.GetType();
            return 
                exceptionType != StackOverflowType &&
                exceptionType != OutOfMemoryType &&
                exceptionType != ThreadAbortType &&
                exceptionType != NullReferenceType &&
                exceptionType != AccessViolationType &&
                !SecurityType.IsAssignableFrom(exceptionType) &&
                (exceptionType != SqlType || ((SqlException)e).ErrorCode == -2146232060);
        }
    }
}
