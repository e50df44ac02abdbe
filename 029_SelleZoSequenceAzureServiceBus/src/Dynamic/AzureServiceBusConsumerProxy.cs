/*
 * Dynamic proxy for AzureServiceBusClient that only passes its type, factory and settings to the
 * base proxy.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using System;
    using SelleZo.Sequence.Dynamic;
                    
    internal sealed class AzureServiceBusConsumerProxy : DynamicProxy
    {
        public AzureServiceBusConsumerProxy(Type proxyType, AzureServiceBusConsumerProxyFactory factory, DynamicProxySettings settings)
            : base(proxyType, factory, settings)
        { }
    }
}
