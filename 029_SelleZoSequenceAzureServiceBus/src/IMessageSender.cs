/*
 * Sends brokered messages one at a time and can be disposed afterwards.
 */
using Microsoft.ServiceBus.Messaging;
using System;

namespace SelleZo.Sequence.AzureServiceBus
{
    internal interface IMessageSender : IDisposable
    {
        void Send(BrokeredMessage message);
    }
}
