/*
 * Lazily creates and caches the type resolver, reflector and format behavior used by every factory
 * of a provider. Each property uses Interlocked.CompareExchange, so racing threads may build extra
 * instances, but only the first one stored is ever returned. The reflector and behavior receive
 * this object and reach TypeResolver through it, so all of them work from the same resolver.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using SelleZo.Sequence.AzureServiceBus.Contracts;
                    
    internal sealed class AzureServiceBusConsumerProxyFactorySharedState
    {
        private AzureServiceBusConsumerProxyTypeResolver typeResolver;
        private AzureServiceBusConsumerProxyReflector reflector;
        private AzureServiceBusConsumerMethodFormatBehavior formatBehavior;

        internal AzureServiceBusConsumerProxyFactorySharedState()
        { }

        internal AzureServiceBusConsumerProxyTypeResolver TypeResolver
        {
            get
            {
                if (typeResolver == null)
                {
                    // If two threads race, the losing thread's new resolver is discarded and both
                    // return the stored one.
                    System.Threading.Interlocked.CompareExchange(ref typeResolver, new AzureServiceBusConsumerProxyTypeResolver(), null);
                }

                return typeResolver;
            }
        }

        internal AzureServiceBusConsumerProxyReflector Reflector
        {
            get
            {
                if (reflector == null)
                {
                    // The reflector's constructor reads TypeResolver, which may be created at that
                    // moment.
                    System.Threading.Interlocked.CompareExchange(ref reflector, new AzureServiceBusConsumerProxyReflector(this), null);
                }

                return reflector;
            }
        }

        internal AzureServiceBusConsumerMethodFormatBehavior FormatBehavior
        {
            get
            {
                if (formatBehavior == null)
                {
                    // The behavior's constructor builds the formatter, which reads
                    // TypeResolver.GetTypes for its known types.
                    System.Threading.Interlocked.CompareExchange(ref formatBehavior, new AzureServiceBusConsumerMethodFormatBehavior(this), null);
                }

                return formatBehavior;
            }
        }
    }
}
