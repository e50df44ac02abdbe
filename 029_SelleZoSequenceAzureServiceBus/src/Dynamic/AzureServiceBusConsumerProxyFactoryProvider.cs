/*
 * Builds consumer proxy factories by name for the dynamic proxy framework. The base class first
 * asks for state, which is the consumer definition looked up by name and must exist. It then asks
 * for a hash, which is the definition's HashString, and finally for the factory built from that
 * definition. Every factory created by one provider shares one shared-state instance.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using SelleZo.Sequence.Dynamic;
                    
    public sealed class AzureServiceBusConsumerProxyFactoryProvider : DynamicProxyFactoryProvider
    {
        public const string ProviderName = "AzureServiceBusConsumerProvider";
        /// <summary>
        /// One shared state per provider, so its factories reuse a single type resolver, reflector
        /// and format behavior.
        /// </summary>
        private AzureServiceBusConsumerProxyFactorySharedState factorySharedState = new AzureServiceBusConsumerProxyFactorySharedState();

        public AzureServiceBusConsumerProxyFactoryProvider()
        { }

        internal DynamicProxyFactory CreateFactory(AzureServiceBusConsumerDefinition definition)
        {
            return new AzureServiceBusConsumerProxyFactory(definition, factorySharedState);
        }

        /// <summary>
        /// Throws InvalidOperationException when no definition exists for the name.
        /// </summary>
        protected override object GetFactoryState(string factoryName)
        {
            return GetAzureServiceBusClientDefinition(factoryName);
        }

        protected override DynamicProxyFactory CreateFactory(string factoryName, DynamicProxyFactoryBuildResult result, object state)
        {
            var azureServiceBusClientDefinition = (AzureServiceBusConsumerDefinition)state;

            return CreateFactory(azureServiceBusClientDefinition);
        }

        /// <summary>
        /// The state is the definition returned by GetFactoryState.
        /// </summary>
        protected override string GetFactoryHash(string factoryName, object state)
        {
            return ((AzureServiceBusConsumerDefinition)state).HashString;
        }

        private AzureServiceBusConsumerDefinition GetAzureServiceBusClientDefinition(string factoryName)
        {
            // Runtime comes from the base provider; a null result is turned into an exception.
            var azureServiceBusClientDefinition = AzureServiceBusConsumerDefinition.GetAzureServiceBusConsumer(factoryName, Runtime);

            if (azureServiceBusClientDefinition == null)
            {
                throw Utility.ThrowUtil.AzureServiceBusClientDoesNotExist(factoryName);
            }

            return azureServiceBusClientDefinition;
        }
    }
}
