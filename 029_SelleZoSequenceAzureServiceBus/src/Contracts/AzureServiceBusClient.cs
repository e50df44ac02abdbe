/*
 * Converts a contract BrokeredMessage into a Service Bus SDK BrokeredMessage and passes it to the
 * adapter attached to the contract message, which does the sending. The body content writes itself
 * into a memory stream through its own Save. Header fields and custom properties are then copied
 * across. The message id, scheduled time and time to live are copied only when they hold a usable
 * value, so the SDK defaults apply otherwise. The adapter has to be assigned before Send runs; the
 * consumer method invoker assigns it just before the proxied call.
 */
namespace SelleZo.Sequence.AzureServiceBus.Contracts
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Microsoft.ServiceBus.Messaging;
    using SelleZo.Sequence.AzureServiceBus.Utility;

    public sealed class AzureServiceBusClient
    {
        public void Send(BrokeredMessage message)
        {
            Guard.ArgumentNotNull(nameof(message), message);

            // Stays null when there is no body, so the SDK message is built over a null stream and
            // the finally block has nothing to dispose.
            MemoryStream stream = null;
            try
            {
                // BodyHasValue becomes true as soon as a content's Body setter runs, even if null
                // was assigned.
                if (message.Body != null && message.Body.BodyHasValue)
                {
                    stream = new MemoryStream();
                    message.Body.Save(stream);
                }

                // The true argument makes the SDK message own the stream.
                var msg = new Microsoft.ServiceBus.Messaging.BrokeredMessage(stream, true)
                {
                    ContentType = message.ContentType,
                    PartitionKey = message.PartitionKey,
                    ViaPartitionKey = message.ViaPartitionKey,
                    Label = message.Label,
                    ReplyTo = message.ReplyTo,
                    SessionId = message.SessionId,
                    ReplyToSessionId = message.ReplyToSessionId,
                    To = message.To,
                    CorrelationId = message.CorrelationId,
                    ForcePersistence = message.ForcePersistence
                };

                if (message.Properties != null && message.Properties.Any())
                {
                    message.Properties.ForEach(p =>
                    {
                        System.Collections.Generic.KeyValuePair<string, object> prop = new KeyValuePair<string, object>(p.Key, p.Value);
                        msg.Properties.Add(prop);
                    });
                }

                if (!string.IsNullOrEmpty(message.MessageId))
                {
                    msg.MessageId = message.MessageId;
                }

                // The default DateTime or any time already past leaves the SDK message
                // unscheduled.
                if (message.ScheduledEnqueueTimeUtc > DateTime.UtcNow)
                {
                    msg.ScheduledEnqueueTimeUtc = message.ScheduledEnqueueTimeUtc;
                }

                // A zero or negative time to live leaves the SDK default in place.
                if (message.TimeToLive > TimeSpan.Zero)
                {
                    msg.TimeToLive = message.TimeToLive;
                }
                message.Adapter.Send(msg);
            }
            finally
            {
                // Runs even when Send throws, so the buffer is always released.
                if (stream != null)
                {
                    stream.Dispose();
                }
            }
        }
    }
}
