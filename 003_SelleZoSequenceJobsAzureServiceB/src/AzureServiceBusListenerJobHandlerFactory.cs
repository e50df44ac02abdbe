namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;

    /// <summary>
    /// The job handler factory the listener command names (in its JobHandler attribute) and the
    /// jobs engine uses: one handler a run, over the listener its factory
    /// builds from the command.
    /// </summary>
    public sealed class AzureServiceBusListenerJobHandlerFactory : IJobHandlerFactory
    {
        public IJobHandler GetHandler(JobExecutionContext executionContext)
        {
            var command = executionContext.Definition.Command as AzureServiceBusListenerCommand;
            if (command == null)
            {
                throw new ArgumentException("executionContext does not contain Definition of type " + typeof(AzureServiceBusListenerCommand).FullName);
            }

            return new AzureServiceBusListenerJobHandler(executionContext.Definition, executionContext, new ServiceBusListenerFactory());
        }

        public void ReleaseHandler(IJobHandler handler)
        {
            ((IDisposable)handler).Dispose();
        }
    }
}
