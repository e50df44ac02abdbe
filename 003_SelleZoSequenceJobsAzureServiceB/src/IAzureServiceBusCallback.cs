namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using Microsoft.ServiceBus.Messaging;

    /// <summary>
    /// Listener callback interface.
    /// </summary>
    internal interface IAzureServiceBusCallback
    {
        /// <summary>
        /// Called when a message is recieved. Expects the callback to know how to process
        /// or details about the message.
        /// </summary>
        /// <param name="brokeredMessage">Issued message.</param>
        void ProcessMessage(BrokeredMessage brokeredMessage);
    }
}
