/*
 * Sends to a Service Bus topic through a TopicClient that the constructor creates from the
 * connection string and entity path.
 */
using Microsoft.ServiceBus.Messaging;

namespace SelleZo.Sequence.AzureServiceBus
{
    internal class TopicMessageSender : MessageSenderBase
    {
        protected TopicClient client;

        public TopicMessageSender(string connectionString, string entityPath) : base(connectionString, entityPath)
        {
            this.client = TopicClient.CreateFromConnectionString(connectionString, entityPath);
        }

        public override void Send(BrokeredMessage message)
        {
            this.client.Send(message);
        }

        public override void Dispose()
        {
            // Close is skipped when the client is already closed, so a second Dispose does not
            // close it again.
            if (this.client != null && !this.client.IsClosed)
            {
                this.client.Close();
            }
        }
    }
}
