// Stand-in for Microsoft.ServiceBus.dll (classic Service Bus client): the in-process store that stands for the
// namespace's queues, topics and subscriptions. An entity is made the first time a client names it; a topic copies each
// message into every subscription that exists when it is sent.
namespace Microsoft.ServiceBus.Messaging
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    internal static class MessagingStore
    {
        private static readonly ConcurrentDictionary<string, object> entities = new ConcurrentDictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The namespace is the connection string's Endpoint; a string without one is refused as
        /// the client refuses it.
        /// </summary>
        internal static string GetNamespace(string connectionString)
        {
            if (string.IsNullOrWhiteSpace(connectionString))
                throw new ArgumentException("The connection string cannot be null or empty.", nameof(connectionString));

            string endpoint = null;
            foreach (string part in connectionString.Split(';'))
            {
                int index = part.IndexOf('=');
                if (index <= 0)
                {
                    if (part.Trim().Length == 0)
                        continue;
                    throw new ArgumentException("The connection string is not in the expected format: '" + part + "'.", nameof(connectionString));
                }

                if (string.Equals(part.Substring(0, index).Trim(), "Endpoint", StringComparison.OrdinalIgnoreCase))
                    endpoint = part.Substring(index + 1).Trim();
            }

            Uri uri;
            if (endpoint == null || !Uri.TryCreate(endpoint, UriKind.Absolute, out uri))
                throw new ArgumentException("The connection string has no valid Endpoint.", nameof(connectionString));

            return uri.Host + uri.AbsolutePath.TrimEnd('/');
        }

        internal static MessageEntity GetQueue(string connectionString, string path)
        {
            return Get<MessageEntity>(connectionString, path, "queue");
        }

        internal static TopicEntity GetTopic(string connectionString, string path)
        {
            return Get<TopicEntity>(connectionString, path, "topic");
        }

        private static T Get<T>(string connectionString, string path, string kind) where T : class, new()
        {
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException("The entity path cannot be null or empty.", nameof(path));

            string key = GetNamespace(connectionString) + "/" + path.Trim('/');
            // Queues and topics that are missing are added here on first use, where Service Bus
            // would report them as not found; MessagingEntityNotFoundException comes only when the
            // key already belongs to the other kind of entity.
            T entity = entities.GetOrAdd(key, k => new T()) as T;
            if (entity == null)
                throw new MessagingEntityNotFoundException("The messaging entity '" + key + "' is not a " + kind + ".");
            return entity;
        }
    }

    internal sealed class TopicEntity
    {
        private readonly ConcurrentDictionary<string, MessageEntity> subscriptions = new ConcurrentDictionary<string, MessageEntity>(StringComparer.OrdinalIgnoreCase);

        internal MessageEntity GetSubscription(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("The subscription name cannot be null or empty.", nameof(name));
            return subscriptions.GetOrAdd(name, n => new MessageEntity());
        }

        internal void Send(BrokeredMessage message)
        {
            foreach (MessageEntity subscription in subscriptions.Values.ToArray())
                subscription.Send(message);
        }
    }

    /// <summary>
    /// A queue or a subscription: messages wait until their scheduled time, expire after their
    /// time to live, and are locked while a PeekLock receiver holds them.
    /// </summary>
    internal sealed class MessageEntity
    {
        private readonly object sync = new object();
        private readonly List<BrokeredMessage> pending = new List<BrokeredMessage>();
        private readonly Dictionary<Guid, BrokeredMessage> locked = new Dictionary<Guid, BrokeredMessage>();
        private readonly List<BrokeredMessage> deadLetters = new List<BrokeredMessage>();
        private long sequenceNumber;

        internal void Send(BrokeredMessage message)
        {
            BrokeredMessage copy = message.Clone();
            lock (sync)
            {
                copy.EnqueuedTimeUtc = DateTime.UtcNow;
                copy.SequenceNumber = ++sequenceNumber;
                pending.Add(copy);
                Monitor.PulseAll(sync);
            }
        }

        internal BrokeredMessage Receive(TimeSpan serverWaitTime, ReceiveMode mode)
        {
            DateTime deadline = serverWaitTime == TimeSpan.MaxValue ? DateTime.MaxValue : DateTime.UtcNow + serverWaitTime;
            lock (sync)
            {
                while (true)
                {
                    DateTime now = DateTime.UtcNow;
                    pending.RemoveAll(m => m.ExpiresAtUtc <= now);
                    BrokeredMessage message = pending.FirstOrDefault(m => m.ScheduledEnqueueTimeUtc <= now);
                    if (message != null)
                    {
                        pending.Remove(message);
                        if (mode == ReceiveMode.PeekLock)
                        {
                            // The lock taken here never expires, so the message stays out of
                            // pending until Complete, Abandon or DeadLetter is called; in Service
                            // Bus a lock lapses after the entity's lock duration and the message
                            // can then be received again.
                            message.Lock(this);
                            locked.Add(message.LockToken, message);
                        }
                        return message;
                    }

                    if (now >= deadline)
                        return null;

                    // Wakes at a send, or at the latest every 100 ms to see scheduled messages
                    // come due.
                    TimeSpan wait = deadline - now;
                    Monitor.Wait(sync, wait > TimeSpan.FromMilliseconds(100) ? TimeSpan.FromMilliseconds(100) : wait);
                }
            }
        }

        internal void Complete(BrokeredMessage message)
        {
            lock (sync)
            {
                if (!locked.Remove(message.LockToken))
                    throw new MessageLockLostException("The lock supplied is invalid.");
            }
        }

        internal void Abandon(BrokeredMessage message)
        {
            lock (sync)
            {
                if (!locked.Remove(message.LockToken))
                    throw new MessageLockLostException("The lock supplied is invalid.");
                pending.Insert(0, message);
                Monitor.PulseAll(sync);
            }
        }

        internal void DeadLetter(BrokeredMessage message)
        {
            lock (sync)
            {
                if (!locked.Remove(message.LockToken))
                    throw new MessageLockLostException("The lock supplied is invalid.");
                // Dead-lettered messages are only kept in this list and nothing in this store
                // receives from it, while Service Bus serves them from the entity's dead-letter
                // subqueue.
                deadLetters.Add(message);
            }
        }
    }

    public enum ReceiveMode
    {
        PeekLock,
        ReceiveAndDelete
    }

    [Serializable]
    public class MessagingException : Exception
    {
        public MessagingException(string message) : base(message) { }
    }

    [Serializable]
    public sealed class MessagingEntityNotFoundException : MessagingException
    {
        public MessagingEntityNotFoundException(string message) : base(message) { }
    }

    [Serializable]
    public sealed class MessageLockLostException : MessagingException
    {
        public MessageLockLostException(string message) : base(message) { }
    }
}
