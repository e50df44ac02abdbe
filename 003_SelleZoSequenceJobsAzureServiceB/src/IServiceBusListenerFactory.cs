/*
 * Builds a listener from a listener command, a service provider and a cancellation token.
 */
namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;
    using System.Threading;

    internal interface IServiceBusListenerFactory
    {
        IServiceBusListener Create(AzureServiceBusListenerCommand command, IServiceProvider provider, CancellationToken cancellationToken);
    }
}
