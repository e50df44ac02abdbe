// Stand-in for Microsoft.ServiceBus.dll (classic Service Bus client): the queue, topic and subscription clients over the
// in-process store (MessageEntity.cs). A message pump (OnMessage) receives on a background thread until the client closes.
namespace Microsoft.ServiceBus.Messaging
{
    using System;
    using System.Threading;

    public abstract class MessageClientEntity
    {
        private volatile bool closed;

        public bool IsClosed
        {
            get { return this.closed; }
        }

        public void Close()
        {
            this.closed = true;
        }

        protected void ThrowIfClosed()
        {
            if (this.closed)
                throw new OperationCanceledException("This messaging entity has already been closed, aborted, or disposed.");
        }
    }

    public sealed class OnMessageOptions
    {
        public OnMessageOptions()
        {
            this.AutoComplete = true;
            this.MaxConcurrentCalls = 1;
        }

        public bool AutoComplete { get; set; }

        public int MaxConcurrentCalls { get; set; }

        public event EventHandler<ExceptionReceivedEventArgs> ExceptionReceived;

        internal void RaiseExceptionReceived(object sender, Exception exception, string action)
        {
            var handler = this.ExceptionReceived;
            if (handler != null)
                handler(sender, new ExceptionReceivedEventArgs(exception, action));
        }
    }

    public sealed class ExceptionReceivedEventArgs : EventArgs
    {
        public ExceptionReceivedEventArgs(Exception exception, string action)
        {
            this.Exception = exception;
            this.Action = action;
        }

        public Exception Exception { get; private set; }

        public string Action { get; private set; }
    }

    /// <summary>
    /// What queue and subscription clients share: receiving, one message at a time or through a
    /// pump.
    /// </summary>
    public abstract class MessageReceiverClient : MessageClientEntity
    {
        private readonly MessageEntity entity;
        private Thread pump;

        internal MessageReceiverClient(MessageEntity entity, ReceiveMode mode)
        {
            this.entity = entity;
            this.Mode = mode;
        }

        public ReceiveMode Mode { get; private set; }

        public BrokeredMessage Receive()
        {
            return this.Receive(TimeSpan.FromMinutes(1));
        }

        public BrokeredMessage Receive(TimeSpan serverWaitTime)
        {
            this.ThrowIfClosed();
            return this.entity.Receive(serverWaitTime, this.Mode);
        }

        public void OnMessage(Action<BrokeredMessage> callback)
        {
            this.OnMessage(callback, new OnMessageOptions());
        }

        public void OnMessage(Action<BrokeredMessage> callback, OnMessageOptions onMessageOptions)
        {
            if (callback == null)
                throw new ArgumentNullException(nameof(callback));
            if (onMessageOptions == null)
                throw new ArgumentNullException(nameof(onMessageOptions));
            this.ThrowIfClosed();
            if (this.pump != null)
                throw new InvalidOperationException("The message pump has already been started.");

            // The pump runs on one background thread and calls the callback for one message at a
            // time, so MaxConcurrentCalls is never read, unlike the Service Bus client, which runs
            // up to that many callbacks at once.
            this.pump = new Thread(() => this.Pump(callback, onMessageOptions)) { IsBackground = true, Name = "Service Bus message pump" };
            this.pump.Start();
        }

        private void Pump(Action<BrokeredMessage> callback, OnMessageOptions options)
        {
            while (!this.IsClosed)
            {
                BrokeredMessage message = this.entity.Receive(TimeSpan.FromMilliseconds(200), this.Mode);
                if (message == null)
                    continue;

                try
                {
                    callback(message);
                    if (options.AutoComplete && this.Mode == ReceiveMode.PeekLock)
                        message.Complete();
                }
                catch (Exception ex)
                {
                    options.RaiseExceptionReceived(this, ex, "Receive");
                    if (this.Mode == ReceiveMode.PeekLock)
                    {
                        try { message.Abandon(); }
                        catch (MessageLockLostException) { }
                    }
                }
            }
        }
    }

    public sealed class QueueClient : MessageReceiverClient
    {
        private readonly MessageEntity queue;

        private QueueClient(MessageEntity queue, string path, ReceiveMode mode)
            : base(queue, mode)
        {
            this.queue = queue;
            this.Path = path;
        }

        public string Path { get; private set; }

        public static QueueClient CreateFromConnectionString(string connectionString, string path)
        {
            return CreateFromConnectionString(connectionString, path, ReceiveMode.PeekLock);
        }

        public static QueueClient CreateFromConnectionString(string connectionString, string path, ReceiveMode mode)
        {
            // The queue is created in the in-process store the first time any client names it,
            // unlike Service Bus, where the queue must already exist and using a missing one fails
            // with MessagingEntityNotFoundException.
            return new QueueClient(MessagingStore.GetQueue(connectionString, path), path, mode);
        }

        public void Send(BrokeredMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            this.ThrowIfClosed();
            this.queue.Send(message);
        }
    }

    public sealed class TopicClient : MessageClientEntity
    {
        private readonly TopicEntity topic;

        private TopicClient(TopicEntity topic, string path)
        {
            this.topic = topic;
            this.Path = path;
        }

        public string Path { get; private set; }

        public static TopicClient CreateFromConnectionString(string connectionString, string path)
        {
            return new TopicClient(MessagingStore.GetTopic(connectionString, path), path);
        }

        public void Send(BrokeredMessage message)
        {
            if (message == null)
                throw new ArgumentNullException(nameof(message));
            this.ThrowIfClosed();
            this.topic.Send(message);
        }
    }

    /// <summary>
    /// Receives from one subscription of a topic; the subscription is made when its first client
    /// is, and from then on gets a copy of every message sent to the topic.
    /// </summary>
    public sealed class SubscriptionClient : MessageReceiverClient
    {
        private SubscriptionClient(MessageEntity subscription, string topicPath, string name, ReceiveMode mode)
            : base(subscription, mode)
        {
            this.TopicPath = topicPath;
            this.Name = name;
        }

        public string TopicPath { get; private set; }

        public string Name { get; private set; }

        public static SubscriptionClient CreateFromConnectionString(string connectionString, string topicPath, string name)
        {
            return CreateFromConnectionString(connectionString, topicPath, name, ReceiveMode.PeekLock);
        }

        public static SubscriptionClient CreateFromConnectionString(string connectionString, string topicPath, string name, ReceiveMode mode)
        {
            // Naming a subscription here creates it, so it gets only the messages sent to the
            // topic after this call; in Service Bus the subscription must be created beforehand,
            // and a client for a missing one fails with MessagingEntityNotFoundException.
            return new SubscriptionClient(MessagingStore.GetTopic(connectionString, topicPath).GetSubscription(name), topicPath, name, mode);
        }
    }
}
