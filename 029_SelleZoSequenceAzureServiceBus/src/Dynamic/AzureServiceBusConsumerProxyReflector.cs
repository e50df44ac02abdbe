/*
 * Tells the dynamic proxy framework what to proxy: AzureServiceBusClient is the only proxied type,
 * and methods named Send are the only proxied methods.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using System;
    using System.Reflection;
    using SelleZo.Sequence.AzureServiceBus.Contracts;
    using SelleZo.Sequence.Dynamic;

    internal sealed class AzureServiceBusConsumerProxyReflector : DynamicProxyReflector
    {
        private readonly Type azureServiceBusClientType;

        internal AzureServiceBusConsumerProxyReflector(AzureServiceBusConsumerProxyFactorySharedState state)
            : base(state.TypeResolver)
        {
            this.azureServiceBusClientType = state.TypeResolver.AzureServiceBusClientType;
        }

        protected override bool IsProxyType(Type type)
        {
            return type == this.azureServiceBusClientType;
        }

        protected override bool IsProxyMethod(MethodInfo method)
        {
            // Matches by name alone, so every overload named Send would qualify.
            return method.Name == "Send";
        }
    }
}
