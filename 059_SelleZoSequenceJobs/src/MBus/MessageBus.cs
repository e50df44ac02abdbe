/*
 * Gives in-process publish/subscribe and point-to-point messaging over channels shared by name.
 * The bus hands out lightweight wrappers (topics, queues, subscribers) that start in the Created
 * state and must be opened before they send or receive. Opening a subscriber or a queue registers
 * it on its channel, and closing it takes it off. A topic send fans the message out to every open
 * subscriber on the thread pool. A queue send picks one registered receiver in turn, or parks the
 * message until a receiver opens.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.MBus
{
    /// <summary>
    /// The in-process message bus of a job host (the jobs runtime service
    /// creates one, listener job handlers publish to a topic named by the job id and read their
    /// acknowledgement queue, listener step components subscribe to the topic and answer on the queue).
    /// Topics deliver each message to every open subscription; a queue hands each message to one open
    /// receiver and keeps it until one is there.
    /// </summary>
    public interface IMessageBus
    {
        Topic CreateTopic(string name);

        Queue CreateQueue(string name);

        TopicSubscriber CreateTopicSubscriber(string topicName, string subscriptionName);
    }

    /// <summary>
    /// A new object starts in Created, the field's default value. Close moves only Opened to
    /// Closed, and Open works from either other state, so a closed object can be opened again.
    /// </summary>
    public enum MessageBusObjectState
    {
        Created,
        Opened,
        Closed
    }

    public sealed class MessageBus : IMessageBus
    {
        /// <summary>
        /// Channels are keyed case-insensitively, so "Job1" and "job1" reach the same subscribers
        /// or receivers. Entries are never removed.
        /// </summary>
        private readonly ConcurrentDictionary<string, TopicChannel> topics = new ConcurrentDictionary<string, TopicChannel>(StringComparer.OrdinalIgnoreCase);
        private readonly ConcurrentDictionary<string, QueueChannel> queues = new ConcurrentDictionary<string, QueueChannel>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Every call returns a new, unopened Topic over the shared channel, and creates the
        /// channel on the first use of the name.
        /// </summary>
        public Topic CreateTopic(string name)
        {
            return new Topic(name, topics.GetOrAdd(name, n => new TopicChannel()));
        }

        public Queue CreateQueue(string name)
        {
            return new Queue(name, queues.GetOrAdd(name, n => new QueueChannel()));
        }

        /// <summary>
        /// Creates the topic's channel when it is missing, so a subscription can be made before any
        /// publisher creates the topic. The subscriber's Name is the topic name, while its
        /// subscription name keys it within the channel.
        /// </summary>
        public TopicSubscriber CreateTopicSubscriber(string topicName, string subscriptionName)
        {
            return new TopicSubscriber(topicName, subscriptionName, topics.GetOrAdd(topicName, n => new TopicChannel()));
        }
    }

    /// <summary>
    /// A message on the bus: a body, an id, a correlation id and named properties.
    /// </summary>
    public sealed class Message
    {
        /// <summary>
        /// Set once by the constructor; the parameterless constructor leaves it null.
        /// </summary>
        private readonly object body;
        /// <summary>
        /// Property names compare case-insensitively.
        /// </summary>
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public Message()
        {
            // A fresh GUID string for each message, unless the caller sets Id afterwards.
            Id = Guid.NewGuid().ToString();
        }

        public Message(object body)
            : this()
        {
            this.body = body;
        }

        public string Id { get; set; }

        public string CorrelationId { get; set; }

        public IDictionary<string, object> Properties
        {
            get { return properties; }
        }

        public T GetBody<T>()
        {
            // A plain cast that throws when the body is not a T, so sender and receiver must agree
            // on the body's type.
            return (T)body;
        }
    }

    /// <summary>
    /// Open/close state shared by topics, queues and subscribers.
    /// </summary>
    public abstract class MessageBusObject
    {
        private readonly string name;
        private MessageBusObjectState state;

        internal MessageBusObject(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        public MessageBusObjectState State
        {
            get { return state; }
        }

        /// <summary>
        /// Opening an open object does nothing.
        /// </summary>
        public void Open()
        {
            if (state == MessageBusObjectState.Opened)
            {
                return;
            }
            // The state changes before OnOpened runs, so the derived hook already sees the object
            // as open.
            state = MessageBusObjectState.Opened;
            OnOpened();
        }

        public void Close()
        {
            // An object that was never opened closes as a no-op and stays Created.
            if (state != MessageBusObjectState.Opened)
            {
                return;
            }
            state = MessageBusObjectState.Closed;
            OnClosed();
        }

        protected virtual void OnOpened()
        {
        }

        protected virtual void OnClosed()
        {
        }

        /// <summary>
        /// The send methods call this, so sending on a Created or Closed object throws
        /// InvalidOperationException naming the object.
        /// </summary>
        protected void EnsureOpened()
        {
            if (state != MessageBusObjectState.Opened)
            {
                throw new InvalidOperationException(string.Format("The message bus object '{0}' is not open.", name));
            }
        }
    }

    internal sealed class TopicChannel
    {
        /// <summary>
        /// Open subscribers by subscription name, one per name. A later subscriber opened with the
        /// same name replaces the earlier one.
        /// </summary>
        internal readonly ConcurrentDictionary<string, TopicSubscriber> Subscribers = new ConcurrentDictionary<string, TopicSubscriber>(StringComparer.OrdinalIgnoreCase);
    }

    internal sealed class QueueChannel
    {
        /// <summary>
        /// Guards Pending, Receivers and the rotation counter; every use of them in this file
        /// happens under this lock.
        /// </summary>
        internal readonly object SyncRoot = new object();
        /// <summary>
        /// Messages sent while no receiver was registered, in send order. The next queue that opens
        /// with a handler drains them.
        /// </summary>
        internal readonly Queue<Message> Pending = new Queue<Message>();
        /// <summary>
        /// Queues that opened with a handler and have not closed.
        /// </summary>
        internal readonly List<Queue> Receivers = new List<Queue>();
        private int next;

        /// <summary>
        /// Round robin. The caller must hold SyncRoot and must have checked that Receivers is not
        /// empty. With two receivers, next values 0, 1, 2 pick receivers 0, 1, 0.
        /// </summary>
        internal Queue NextReceiver()
        {
            // Receivers take turns.
            Queue receiver = Receivers[next % Receivers.Count];
            next++;
            return receiver;
        }
    }

    public sealed class Topic : MessageBusObject
    {
        private readonly TopicChannel channel;

        internal Topic(string name, TopicChannel channel)
            : base(name)
        {
            this.channel = channel;
        }

        /// <summary>
        /// Delivers the message to every open subscription of the topic; the task ends when all have
        /// handled it and faults with the first handler error.
        /// </summary>
        public Task SendAsync(Message message, CancellationToken cancellationToken)
        {
            EnsureOpened();
            // Cancellation is checked only here; after this point the token just reaches the
            // handlers.
            cancellationToken.ThrowIfCancellationRequested();
            // The subscribers are taken as they stand now, so one opening during the send misses
            // this message. With no open subscriber the message is dropped and the task completes
            // at once.
            var deliveries = channel.Subscribers.Values
                .Where(s => s.State == MessageBusObjectState.Opened)
                .Select(s => s.DeliverAsync(message, cancellationToken))
                .ToArray();
            return Task.WhenAll(deliveries);
        }
    }

    public sealed class TopicSubscriber : MessageBusObject
    {
        private readonly TopicChannel channel;
        private readonly string subscriptionName;
        /// <summary>
        /// Read at each delivery, so a handler may be set or replaced after opening. While it is
        /// null, deliveries complete without doing anything.
        /// </summary>
        private Func<Message, CancellationToken, Task> handler;

        internal TopicSubscriber(string topicName, string subscriptionName, TopicChannel channel)
            : base(topicName)
        {
            this.subscriptionName = subscriptionName;
            this.channel = channel;
        }

        public string SubscriptionName
        {
            get { return subscriptionName; }
        }

        public void OnMessageAsync(Func<Message, CancellationToken, Task> handler)
        {
            this.handler = handler;
        }

        protected override void OnOpened()
        {
            // Registers under the subscription name, replacing any subscriber already open with
            // that name.
            channel.Subscribers[subscriptionName] = this;
        }

        /// <summary>
        /// Removes the entry only while it still points to this instance, so closing a replaced
        /// subscriber leaves the newer one registered.
        /// </summary>
        protected override void OnClosed()
        {
            ((ICollection<KeyValuePair<string, TopicSubscriber>>)channel.Subscribers).Remove(new KeyValuePair<string, TopicSubscriber>(subscriptionName, this));
        }

        internal Task DeliverAsync(Message message, CancellationToken cancellationToken)
        {
            var receive = handler;
            if (receive == null)
            {
                return Task.FromResult<object>(null);
            }
            // Each delivery runs on the thread pool, so subscribers handle the same message
            // concurrently. A handler's exception faults its task.
            return Task.Run(() => receive(message, cancellationToken));
        }
    }

    public sealed class Queue : MessageBusObject
    {
        private readonly QueueChannel channel;
        /// <summary>
        /// Must be set before Open. OnOpened puts the queue on the receiver list only when a
        /// handler is present, and senders call it through that list.
        /// </summary>
        private Func<Message, CancellationToken, Task> handler;

        internal Queue(string name, QueueChannel channel)
            : base(name)
        {
            this.channel = channel;
        }

        public void OnMessageAsync(Func<Message, CancellationToken, Task> handler)
        {
            this.handler = handler;
        }

        /// <summary>
        /// Hands the message to one open receiver of the queue, or keeps it until a receiver opens.
        /// </summary>
        public Task SendAsync(Message message, CancellationToken cancellationToken)
        {
            EnsureOpened();
            cancellationToken.ThrowIfCancellationRequested();
            Queue receiver = null;
            // The receiver is chosen under the lock, but its handler runs outside it, so other
            // sends and opens are not held up.
            lock (channel.SyncRoot)
            {
                if (channel.Receivers.Count == 0)
                {
                    // With no receiver the message waits, and the returned task completes without
                    // anyone handling it.
                    channel.Pending.Enqueue(message);
                }
                else
                {
                    receiver = channel.NextReceiver();
                }
            }
            // The picked receiver may be this same queue; its handler is read when the task runs.
            return receiver == null ? Task.FromResult<object>(null) : Task.Run(() => receiver.handler(message, cancellationToken));
        }

        protected override void OnOpened()
        {
            // A queue without a handler stays off the receiver list. It can still send, and
            // closing it later changes nothing on the channel.
            if (handler == null)
            {
                return;
            }
            Message[] pending;
            // Registering and taking the pending messages in one locked step means a concurrent
            // send either lands in the snapshot or finds this receiver.
            lock (channel.SyncRoot)
            {
                channel.Receivers.Add(this);
                pending = channel.Pending.ToArray();
                channel.Pending.Clear();
            }
            // Waiting messages run on the thread pool in parallel, are not awaited and get no
            // cancellation token, so their handling order is not fixed.
            foreach (Message message in pending)
            {
                var receive = handler;
                Task.Run(() => receive(message, CancellationToken.None));
            }
        }

        protected override void OnClosed()
        {
            lock (channel.SyncRoot)
            {
                // The remaining receivers keep rotating; once none are left, new sends wait in
                // Pending again.
                channel.Receivers.Remove(this);
            }
        }
    }
}
