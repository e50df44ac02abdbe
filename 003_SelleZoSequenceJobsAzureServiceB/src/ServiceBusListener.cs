/*
 * Wraps a queue or topic-subscription receiver in a listener whose task completes when it is
 * closed. The factory builds the receiver client from the command's connection string and entity
 * path. OnMessage starts the message pump with auto-completion and returns the completion task.
 * Close, called directly or by the cancellation registration, closes the client and completes the
 * task. Errors that the pump reports are traced, not thrown.
 */
namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.ServiceBus.Messaging;
    using SelleZo.Sequence.Diagnostics;

    /// <summary>
    /// Receives from a queue or a topic subscription and hands each message to the callback; a
    /// message is completed once the callback returns and abandoned (received again) if it throws.
    /// The task ends when the listener is closed or its cancellation token is cancelled.
    /// </summary>
    internal sealed class ServiceBusListener : IServiceBusListener
    {
        private readonly MessageReceiverClient client;
        /// <summary>
        /// Only Close sets it, with a null result, so awaiting OnMessage's task just waits for
        /// shutdown.
        /// </summary>
        private readonly TaskCompletionSource<object> completion = new TaskCompletionSource<object>();
        private readonly CancellationTokenRegistration registration;

        internal ServiceBusListener(MessageReceiverClient client, CancellationToken cancellationToken)
        {
            this.client = client;
            // If the token is already cancelled, Register runs Close at once, inside the
            // constructor.
            this.registration = cancellationToken.Register(this.Close);
        }

        public Task OnMessage(Action<BrokeredMessage> callback)
        {
            var options = new OnMessageOptions { AutoComplete = true };
            // Errors the pump reports are traced together with the action that failed; they do not
            // reach the returned task.
            options.ExceptionReceived += (sender, e) => DiagnosticUtility.Host.TraceErrorEvent("Azure Service Bus listener: " + e.Action + ": " + e.Exception);
            this.client.OnMessage(callback, options);
            return this.completion.Task;
        }

        public void Close()
        {
            // The IsClosed check makes repeated Close calls skip closing the client, and
            // TrySetResult ignores every call after the first.
            if (!this.client.IsClosed)
            {
                this.client.Close();
            }

            this.registration.Dispose();
            this.completion.TrySetResult(null);
        }
    }

    internal sealed class ServiceBusListenerFactory : IServiceBusListenerFactory
    {
        public IServiceBusListener Create(AzureServiceBusListenerCommand command, IServiceProvider provider, CancellationToken cancellationToken)
        {
            if (command == null)
                throw new ArgumentNullException(nameof(command));

            MessageReceiverClient client;
            // Only the two client types are accepted, and SubscriptionName is read only for
            // subscriptions. Any other value throws NotSupportedException before a client is
            // created.
            switch (command.ClientType)
            {
                case ClientType.QueueClient:
                    client = QueueClient.CreateFromConnectionString(command.ConnectionString, command.EntityPath);
                    break;
                case ClientType.SubscriptionClient:
                    client = SubscriptionClient.CreateFromConnectionString(command.ConnectionString, command.EntityPath, command.SubscriptionName);
                    break;
                default:
                    throw new NotSupportedException("Invalid ClientType: " + command.ClientType);
            }

            return new ServiceBusListener(client, cancellationToken);
        }
    }
}
