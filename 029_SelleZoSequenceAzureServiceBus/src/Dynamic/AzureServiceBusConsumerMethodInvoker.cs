/*
 * Wraps the generated invoker of a consumer proxy method. Before each synchronous call, it asks
 * the owning factory for its adapter and attaches it to the BrokeredMessage argument, so
 * AzureServiceBusClient.Send has something to send through. The asynchronous begin and end calls
 * are not supported.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using System;
    using SelleZo.Sequence.Dynamic;
    using Utility;

    internal sealed class AzureServiceBusConsumerMethodInvoker : IDynamicMethodInvoker
    {
        private readonly DynamicProxy proxy;

        private readonly IDynamicMethodInvoker invoker;

        internal AzureServiceBusConsumerMethodInvoker(DynamicProxy proxy, IDynamicMethodInvoker invoker)
        {
            this.proxy = proxy;
            this.invoker = invoker;
        }

        public bool IsAsync
        {
            get { return invoker.IsAsync; }
        }

        public object Invoke(object instance, object[] inputs, out object[] outputs)
        {
            // Empty inputs, or a first argument that is not a contract BrokeredMessage, skip the
            // attach step but still forward the call.
            Contracts.BrokeredMessage msg = null;

            if (inputs != null && inputs.Length > 0)
            {
                msg = inputs[0] as Contracts.BrokeredMessage;
            }

            // Throws InvalidCastException if the proxy came from a different factory type.
            var factory = (AzureServiceBusConsumerProxyFactory)proxy.Factory;

            if (msg != null)
            {
                // Every message gets the factory's single adapter. Its first use creates it, which
                // throws NotImplementedException for an unknown entity type.
                msg.Adapter = factory.CreateAzureServiceBusClientAdapter((Contracts.AzureServiceBusClient)instance, msg, proxy);
            }

            return invoker.Invoke(instance, inputs, out outputs);
        }

        /// <summary>
        /// IsAsync still reports the inner invoker's value, but these entry points always throw
        /// NotSupportedException.
        /// </summary>
        public IAsyncResult BeginInvoke(object instance, object[] inputs, AsyncCallback callback, object state)
        {
            throw ThrowUtil.NotSupportedException();
        }

        public object EndInvoke(object instance, out object[] outputs, IAsyncResult result)
        {
            throw ThrowUtil.NotSupportedException();
        }
    }
}
