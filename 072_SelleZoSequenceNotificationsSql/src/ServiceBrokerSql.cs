/*
 * Thin ADO.NET wrappers that run the broker stored procedures in the ssb schema, and the queue
 * RECEIVE statement, on an already open connection supplied by the caller. Small factory methods
 * build typed NVarChar and UniqueIdentifier parameters whose sizes mirror the limits in
 * ServiceBrokerOptions. Initialize and Restart return the dialog handle the procedure writes to an
 * output parameter. ReceiveTopMessagesAsync hands back a live reader that the caller must consume
 * and dispose.
 */
namespace SelleZo.Sequence.Notifications.Sql
{
    using System;
    using System.Data;
    using System.Data.SqlClient;
    using System.Threading;
    using System.Threading.Tasks;

    internal static class ServiceBrokerSql
    {
        /// <summary>
        /// NVarChar(128) parameter for sysname values. Unlike Scope and Name, it does not map a
        /// null value to DBNull.Value.
        /// </summary>
        private static SqlParameter Sysname(string value, string parameterName)
        {
            return new SqlParameter
            {
                ParameterName = parameterName,
                SqlDbType = SqlDbType.NVarChar,
                Size = 128,
                Value = value
            };
        }

        /// <summary>
        /// A null scope becomes DBNull.Value so the procedure receives SQL NULL.
        /// </summary>
        private static SqlParameter Scope(string value, string parameterName = "@scope")
        {
            return new SqlParameter
            {
                ParameterName = parameterName,
                SqlDbType = SqlDbType.NVarChar,
                Size = 76,
                Value = ((object)value) ?? DBNull.Value
            };
        }

        private static SqlParameter ServiceName(string value, string parameterName = "@serviceName")
        {
            return ServiceBrokerSql.Sysname(value, parameterName);
        }

        private static SqlParameter QueueName(string value, string parameterName = "@queueName")
        {
            return ServiceBrokerSql.Sysname(value, parameterName);
        }

        private static SqlParameter MessageType(string value, string parameterName = "@messageType")
        {
            return ServiceBrokerSql.Sysname(value, parameterName);
        }

        /// <summary>
        /// Built directly, but with the same NVarChar(128) shape that Sysname produces.
        /// </summary>
        private static SqlParameter Contract(string value, string parameterName = "@contract")
        {
            return new SqlParameter
            {
                ParameterName = parameterName,
                SqlDbType = SqlDbType.NVarChar,
                Size = 128,
                Value = value
            };
        }

        /// <summary>
        /// A null handle is sent as SQL NULL; KeepDialogAlive always passes a value.
        /// </summary>
        private static SqlParameter Handle(Guid? value, string parameterName)
        {
            return new SqlParameter
            {
                ParameterName = parameterName,
                SqlDbType = SqlDbType.UniqueIdentifier,
                Value = ((object)value) ?? DBNull.Value
            };
        }

        /// <summary>
        /// Used for endpoint names and for the sender and target of a send, all as NVarChar(256),
        /// with null sent as SQL NULL.
        /// </summary>
        private static SqlParameter Name(string value, string parameterName = "@name")
        {
            return new SqlParameter
            {
                ParameterName = parameterName,
                SqlDbType = SqlDbType.NVarChar,
                Size = 256,
                Value = ((object)value) ?? DBNull.Value
            };
        }

        /// <summary>
        /// Reads the broker flag of the connection's current database, which db_id() with no
        /// argument identifies.
        /// </summary>
        public static bool IsServiceBrokerEnabled(SqlConnection openConnection)
        {
            using (var command = openConnection.CreateCommand())
            {
                command.CommandText = "SELECT is_broker_enabled FROM sys.databases WHERE database_id=db_id()";

                // is_broker_enabled is a bit column, which ADO.NET returns as bool.
                return (bool)command.ExecuteScalar();
            }
        }

        public static Guid Initialize(SqlConnection openConnection, string name, string scope, string serviceName, string queueName, string contract)
        {
            using (var command = openConnection.CreateCommand())
            {
                command.CommandText = "[ssb].[Initialize]";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(Name(name, "@name"));
                command.Parameters.Add(Scope(scope, "@scope"));
                command.Parameters.Add(ServiceName(serviceName, "@serviceName"));
                command.Parameters.Add(QueueName(queueName, "@queueName"));
                command.Parameters.Add(Contract(contract, "@contract"));

                var outputParameter = command.CreateParameter();
                outputParameter.ParameterName = "@dialogHandle";
                outputParameter.SqlDbType = SqlDbType.UniqueIdentifier;
                outputParameter.Direction = ParameterDirection.Output;

                command.Parameters.Add(outputParameter);

                command.ExecuteNonQuery();

                // The cast throws if the procedure leaves the output parameter unset, because its
                // Value is then DBNull.
                return (Guid)outputParameter.Value;
            }
        }

        /// <summary>
        /// Same parameters and output as Initialize, but calls [ssb].[Restart]; ServiceBroker.Renew
        /// uses it after a lost connection.
        /// </summary>
        public static Guid Restart(SqlConnection openConnection, string name, string scope, string serviceName, string queueName, string contract)
        {
            using (var command = openConnection.CreateCommand())
            {
                command.CommandText = "[ssb].[Restart]";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(Name(name, "@name"));
                command.Parameters.Add(Scope(scope, "@scope"));
                command.Parameters.Add(ServiceName(serviceName, "@serviceName"));
                command.Parameters.Add(QueueName(queueName, "@queueName"));
                command.Parameters.Add(Contract(contract, "@contract"));

                var outputParameter = command.CreateParameter();
                outputParameter.ParameterName = "@dialogHandle";
                outputParameter.SqlDbType = SqlDbType.UniqueIdentifier;
                outputParameter.Direction = ParameterDirection.Output;

                command.Parameters.Add(outputParameter);

                command.ExecuteNonQuery();

                return (Guid)outputParameter.Value;
            }
        }

        /// <summary>
        /// Sends one message from sender to target within scope. The body goes as VarBinary with
        /// Size -1, meaning varbinary(max), so no length cap applies here.
        /// </summary>
        public static void SendMessage(SqlConnection openConnection, string sender, string target, string scope, string messageType, byte[] message)
        {
            using (var command = openConnection.CreateCommand())
            {
                command.CommandType = CommandType.StoredProcedure;
                command.CommandText = "[ssb].[SendMessage]";
                command.Parameters.Add(ServiceBrokerSql.Name(sender, "@sender"));
                command.Parameters.Add(ServiceBrokerSql.Name(target, "@target"));
                command.Parameters.Add(ServiceBrokerSql.Scope(scope, "@scope"));
                command.Parameters.Add(ServiceBrokerSql.MessageType(messageType, "@messageType"));
                command.Parameters.Add(new SqlParameter
                {
                    ParameterName = "@message",
                    SqlDbType = SqlDbType.VarBinary,
                    Size = -1,
                    Value = message
                });

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds a WAITFOR (RECEIVE TOP(n) ...) statement that blocks for up to timeout waiting
        /// for messages on queueName. It returns each message's conversation handle, body, type
        /// name and enqueue time.
        /// </summary>
        public static async Task<SqlDataReader> ReceiveTopMessagesAsync(SqlConnection openConnection, int top, TimeSpan timeout, Guid dialogHandle, string queueName, CancellationToken cancellationToken)
        {
            using (var command = openConnection.CreateCommand())
            {
                // The registration cancels the running command when the token fires, on top of
                // passing the token to ExecuteReaderAsync.
                using (var cancellationRegistration = cancellationToken.Register(() => command.Cancel()))
                {
                    // The queue name is bracket-quoted with each ] doubled, and the timeout is
                    // given in milliseconds; for example, top 10 and 5 seconds produce TOP(10) and
                    // TIMEOUT 5000.
                    command.CommandText = $"WAITFOR ( RECEIVE TOP({top}) [conversation_handle], [message_body], [message_type_name], [message_enqueue_time] FROM [{queueName?.Replace("]", "]]")}] ), TIMEOUT {timeout.TotalMilliseconds}";
                    // Twice the WAITFOR timeout, in whole seconds, so the server-side wait ends
                    // before the client timeout does; for example, 5 s gives 10. A timeout under
                    // half a second gives 0, which ADO.NET treats as no limit.
                    command.CommandTimeout = (int)(timeout.TotalSeconds * 2);

                    // The registration is released on return, so a later cancellation no longer
                    // cancels the command; the caller checks the token while reading.
                    return await command.ExecuteReaderAsync(cancellationToken);
                }
            }
        }

        /// <summary>
        /// Runs [ssb].[KeepDialogAlive] for a single dialog handle.
        /// </summary>
        public static void KeepDialogAlive(SqlConnection openConnection, Guid dialogHandle)
        {
            using (var command = openConnection.CreateCommand())
            {
                command.CommandText = "[ssb].[KeepDialogAlive]";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(ServiceBrokerSql.Handle(dialogHandle, "@dialogHandle"));

                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Runs [ssb].[Dispose] for the endpoint identified by name and scope. ServiceBroker.Stop
        /// calls it on a fresh connection.
        /// </summary>
        public static void Dispose(SqlConnection openConnection, string name, string scope)
        {
            using (var command = openConnection.CreateCommand())
            {
                command.CommandText = "[ssb].[Dispose]";
                command.CommandType = CommandType.StoredProcedure;
                command.Parameters.Add(Name(name, "@name"));
                command.Parameters.Add(Scope(scope, "@scope"));

                command.ExecuteNonQuery();
            }
        }
    }
}
