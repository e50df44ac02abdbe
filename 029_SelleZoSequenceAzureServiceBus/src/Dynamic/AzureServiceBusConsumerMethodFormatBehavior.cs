/*
 * Proxy behavior applied to each dynamic method of a consumer proxy. When the settings allow
 * formatting, it installs one shared formatter as both request and response formatter. Unless the
 * proxy is reflection-only, it wraps the existing invoker with
 * AzureServiceBusConsumerMethodInvoker, so the message gets its adapter before Send runs.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using SelleZo.Sequence.Dynamic;
                    
    internal sealed class AzureServiceBusConsumerMethodFormatBehavior : IDynamicProxyBehavior
    {
        private readonly AzureServiceBusConsumerMethodFormatter formatter;

        /// <summary>
        /// Shared state creates a single behavior, so every proxy built from that state uses this
        /// one formatter.
        /// </summary>
        internal AzureServiceBusConsumerMethodFormatBehavior(AzureServiceBusConsumerProxyFactorySharedState state)
        {
            formatter = new AzureServiceBusConsumerMethodFormatter(state);
        }

        public void ApplyBehavior(DynamicMethod method)
        {
            var proxy = method.Proxy;
            var settings = proxy.Settings;

            if (settings.SupportsFormatting && settings.FormattingEnabled)
            {
                method.RequestFormatter = formatter;
                method.ResponseFormatter = formatter;
            }

            // A reflection-only proxy is never invoked, so its invoker is left unwrapped; a null
            // invoker is also left alone.
            if (!settings.ReflectionOnly)
            {
                var invoker = method.Invoker;

                if (invoker != null)
                {
                    method.Invoker = new AzureServiceBusConsumerMethodInvoker(proxy, invoker);
                }
            }
        }
    }
}
