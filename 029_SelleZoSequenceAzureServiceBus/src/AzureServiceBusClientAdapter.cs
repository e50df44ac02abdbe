/*
 * A thin disposable wrapper that forwards Send to an injected IMessageSender and disposes that
 * sender when the wrapper itself is disposed.
 */
using Microsoft.ServiceBus.Messaging;
using System;

namespace SelleZo.Sequence.AzureServiceBus
{
    internal class AzureServiceBusClientAdapter : IDisposable
    {
        private IMessageSender sender;    
    
        public AzureServiceBusClientAdapter(IMessageSender sender)
        {
            this.sender = sender;
        }

        internal void Send(BrokeredMessage message)
        {
            sender.Send(message);
        }

        public void Dispose()
        {
            // A null sender is tolerated here, so Dispose still succeeds when the adapter holds
            // none.
            if (sender != null)
            {
                sender.Dispose();
            }
        }
    }
}
