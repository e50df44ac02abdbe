/*
 * Connects a listener job to the message bus. The constructor opens a topic named after the job
 * definition's Id. When the ListenerCommand requires acknowledgement, it also opens a queue named
 * after the Id plus "_AcknowledgementQueue", and that queue's messages go to the acknowledgement
 * hook. Subclasses implement ExecuteAsync and call ProcessMessageAsync to turn each JobMessage
 * into a bus Message and publish it on the topic. Dispose closes both channels.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using SelleZo.Sequence.Jobs.Utility;
using SelleZo.Sequence.MBus;

namespace SelleZo.Sequence.Jobs.Listeners
{
    public abstract class ListenerJobHandler<T> : IJobHandler, IDisposable where T : class
    {
        private Topic topic;
        private Queue acknowledgementQueue;
        /// <summary>
        /// Holds 0 until the first Dispose call and 1 afterwards, so Interlocked.Exchange lets only
        /// one caller close the channels, even across threads or the finalizer.
        /// </summary>
        private int disposed;
        private readonly JobDefinition jobDefinition;
        private readonly IServiceProvider serviceProvider;

        protected ListenerJobHandler(JobDefinition jobDefinition, IServiceProvider serviceProvider)
        {
            Guard.ArgumentNotNull(nameof(jobDefinition), jobDefinition);
            Guard.ArgumentNotNull(nameof(serviceProvider), serviceProvider);

            this.jobDefinition = jobDefinition;
            this.serviceProvider = serviceProvider;

            var messageBus = serviceProvider.GetService<IMessageBus>();

            // Initialize topic
            this.topic = messageBus.CreateTopic(jobDefinition.Id.ToString());
            this.topic.Open();

            var command = jobDefinition.Command as ListenerCommand;
            if (command.RequiresAcknowledgement)
            {
                // Initialize acknowledgement queue
                this.acknowledgementQueue = messageBus.CreateQueue(string.Concat(jobDefinition.Id.ToString(), "_AcknowledgementQueue"));
                this.acknowledgementQueue.OnMessageAsync(this.OnAcknowledgementMessageAsync);
                this.acknowledgementQueue.Open();
            }
        }

        /// <summary>
        /// Passes false, but Dispose(bool) does not branch on it, so the finalizer still closes the
        /// topic and queue if Dispose was never called.
        /// </summary>
        ~ListenerJobHandler()
        {
            this.Dispose(false);
        }


        protected JobDefinition JobDefinition
        {
            get { return this.jobDefinition; }
        }

        protected IServiceProvider ServiceProvider
        {
            get { return this.serviceProvider; }
        }

        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose the finalizer would find the flag set and do nothing, so
            // it is skipped.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Outside callers reach the subclass's ExecuteAsync only through IJobHandler.
        /// </summary>
        Task IJobHandler.ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            return this.ExecuteAsync(executionContext, cancellationToken);
        }

        protected Task ProcessMessageAsync(JobMessage message, JobExecutionContext executionContext, CancellationToken cancellationToken)
        {
            Guard.ArgumentNotNull(nameof(message), message);
            Guard.ArgumentNotNull(nameof(executionContext), executionContext);

            var busMessage = new Message(message.Body);
            busMessage.Id = message.Id;
            busMessage.CorrelationId = message.CorrelationId;

            // Properties are read only when HasProperties is true, and each key's value is
            // assigned onto the bus message under the same key.
            if (message.HasProperties)
            {
                foreach (var key in message.Properties.Keys)
                    busMessage.Properties[key] = message.Properties[key];
            }

            // Must run before Dispose, which sets the topic to null.
            return this.topic.SendAsync(busMessage, cancellationToken);
        }

        protected abstract Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken);

        /// <summary>
        /// By default acknowledgements are accepted and ignored; subclasses override this to react
        /// to them.
        /// </summary>
        protected virtual Task OnAcknowledgementMessageAsync(JobMessage message, CancellationToken cancellationToken)
        {
            return TaskUtility.GetCompletedTask();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (Interlocked.Exchange(ref this.disposed, 1) == 0)
            {
                if (this.topic != null)
                {
                    this.topic.Close();
                    this.topic = null;
                }

                if (this.acknowledgementQueue != null)
                {
                    this.acknowledgementQueue.Close();
                    this.acknowledgementQueue = null;

                }
            }
        }

        /// <summary>
        /// Turns a bus Message from the acknowledgement queue into a JobMessage by carrying over
        /// Id, CorrelationId and all properties, but not the body, then hands it to the overridable
        /// hook.
        /// </summary>
        private Task OnAcknowledgementMessageAsync(Message message, CancellationToken cancellationToken)
        {
            var ackMessage = new JobMessage();
            ackMessage.Id = message.Id;
            ackMessage.CorrelationId = message.CorrelationId;

            foreach (var key in message.Properties.Keys)
                ackMessage.Properties[key] = message.Properties[key];

            return this.OnAcknowledgementMessageAsync(ackMessage, cancellationToken);
        }
    }
}
