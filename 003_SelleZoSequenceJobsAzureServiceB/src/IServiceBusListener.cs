namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;
    using System.Threading.Tasks;
    using Microsoft.ServiceBus.Messaging;

    /// <summary>
    /// Listener interface implemented by all implementations.
    /// </summary>
    internal interface IServiceBusListener
    {
        /// <summary>
        /// Occurs when a BrokeredMessage is processed by the listener.
        /// </summary>
        /// <param name="callback">Callback action for processing messages.</param>
        /// <returns>Listener task.</returns>
        Task OnMessage(Action<BrokeredMessage> callback);

        /// <summary>
        /// Closes the current listener channel.
        /// </summary>
        void Close();
    }
}
