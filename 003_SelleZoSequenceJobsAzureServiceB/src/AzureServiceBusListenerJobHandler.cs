namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using Microsoft.ServiceBus.Messaging;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Jobs.Listeners;

    /// <summary>
    /// The Azure Service Bus listener job, after the listener job handler pattern of the jobs
    /// engine: for as long as the run lasts it receives from the command's
    /// queue or subscription and hands each message on as the job's message, a copy of the brokered
    /// message with its id, correlation id and properties. The listener completes a message once it
    /// is handed on; the run ends when the job is cancelled (its time limit or a stop).
    /// </summary>
    internal sealed class AzureServiceBusListenerJobHandler : ListenerJobHandler<BrokeredMessage>, IAzureServiceBusCallback
    {
        private readonly AzureServiceBusListenerCommand command;
        private readonly IServiceBusListenerFactory listenerFactory;
        private JobExecutionContext executionContext;
        private CancellationToken cancellationToken;

        internal AzureServiceBusListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider, IServiceBusListenerFactory listenerFactory)
            : base(jobDefinition, serviceProvider)
        {
            this.command = (AzureServiceBusListenerCommand)jobDefinition.Command;
            this.listenerFactory = listenerFactory;
        }

        protected override async Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            this.executionContext = executionContext;
            this.cancellationToken = cancellationToken;

            IServiceBusListener listener = this.listenerFactory.Create(this.command, executionContext, cancellationToken);
            try
            {
                await listener.OnMessage(((IAzureServiceBusCallback)this).ProcessMessage).ConfigureAwait(false);
            }
            finally
            {
                listener.Close();
            }
        }

        /// <summary>
        /// Hands the message on and returns once it is delivered; an error leaves the message to the
        /// listener, which receives it again.
        /// </summary>
        void IAzureServiceBusCallback.ProcessMessage(BrokeredMessage brokeredMessage)
        {
            var jobMessage = new JobMessage(brokeredMessage.Clone());
            jobMessage.Id = brokeredMessage.MessageId;
            jobMessage.CorrelationId = brokeredMessage.CorrelationId ?? brokeredMessage.MessageId;
            foreach (var property in brokeredMessage.Properties)
            {
                jobMessage.Properties[property.Key] = property.Value;
            }

            DiagnosticUtility.Host.TraceVerbose("Azure Service Bus listener: the message \"" + brokeredMessage.MessageId + "\" is sent for processing.");
            this.ProcessMessageAsync(jobMessage, this.executionContext, this.cancellationToken).GetAwaiter().GetResult();
        }
    }
}
