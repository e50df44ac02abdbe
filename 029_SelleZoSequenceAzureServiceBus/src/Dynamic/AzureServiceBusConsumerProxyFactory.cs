/*
 * Proxy factory for one consumer definition. It owns a single adapter, created lazily from the
 * definition's entity type, connection string and entity path. Each proxy it builds gets
 * formatting-capable settings and the shared format behavior. On every call, the method invoker
 * asks this factory for the adapter and attaches it to the message. Dispose releases the adapter
 * if it was ever created.
 */
namespace SelleZo.Sequence.AzureServiceBus.Dynamic
{
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.AzureServiceBus.Contracts;
    using SelleZo.Sequence.Dynamic;
    using SelleZo.Sequence.Expressions;

    internal sealed class AzureServiceBusConsumerProxyFactory : DynamicProxyFactory
    {
        /// <summary>
        /// One instance is shared by all factories of a provider; it supplies the reflector passed
        /// to the base and the format behavior.
        /// </summary>
        private readonly AzureServiceBusConsumerProxyFactorySharedState sharedState;
        /// <summary>
        /// Written once under lockObject and read without the lock once set.
        /// </summary>
        private AzureServiceBusClientAdapter azureServiceBusClientAdapter;

        private object lockObject = new object();

        internal AzureServiceBusConsumerProxyFactory(AzureServiceBusConsumerDefinition definition, AzureServiceBusConsumerProxyFactorySharedState sharedState)
            : base(sharedState.Reflector)
        {
            this.Definition = definition;
            this.sharedState = sharedState;
        }
        /// <summary>
        /// Set once in the constructor; it decides the entity type and target of the adapter.
        /// </summary>
        internal AzureServiceBusConsumerDefinition Definition { get; private set; }

        internal AzureServiceBusConsumerProxyFactorySharedState SharedState
        {
            get { return sharedState; }
        }

        private AzureServiceBusClientAdapter AzureServiceBusClientAdapter
        {
            get
            {
                EnsureAzureServiceBusClientAdapter();

                return azureServiceBusClientAdapter;
            }
        }

        internal AzureServiceBusClient CreateCreateAzureServiceBusClient(DynamicProxy proxy)
        {
            return null;
        }

        /// <summary>
        /// The arguments are not used; every message from this factory gets the same adapter
        /// instance.
        /// </summary>
        internal AzureServiceBusClientAdapter CreateAzureServiceBusClientAdapter(AzureServiceBusClient client, BrokeredMessage message, DynamicProxy proxy)
        {
            return AzureServiceBusClientAdapter;
        }

        protected override DynamicProxy CreateProxy(Type proxyType)
        {
            // SupportsFormatting lets the format behavior install the formatter when
            // FormattingEnabled is also set.
            var settings = new DynamicProxySettings
            {
                SupportsImpersonation = true,
                SupportsOneWayMethod = true,
                SupportsFormatting = true,
                ShouldReleaseInstance = true,
            };
            // The collection initializer adds the shared behavior to the new proxy's Behaviors.
            return new AzureServiceBusConsumerProxy(proxyType, this, settings)
            {
                Behaviors =
                {
                    sharedState.FormatBehavior,
                },
            };
        }

        protected override void Dispose(bool disposing)
        {
            // Reads the field rather than the property, so disposing never creates an adapter.
            if (azureServiceBusClientAdapter != null)
            {
                azureServiceBusClientAdapter.Dispose();
            }

            base.Dispose(disposing);
        }


        private void EnsureAzureServiceBusClientAdapter()
        {
            // The first check avoids taking the lock once the adapter exists; the second stops two
            // waiting threads from each building one.
            if (azureServiceBusClientAdapter == null)
            {
                lock (lockObject)
                {
                    if (azureServiceBusClientAdapter == null)
                    {
                        IMessageSender sender;
                        // Queue and Topic pick their sender type. Any other value throws, leaving
                        // the field null, so the next call tries again and throws again.
                        switch (Definition.EntityType)
                        {
                            case EntityTypes.Queue:
                                sender = new QueueMessageSender(Definition.ConnectionString, Definition.EntityPath);
                                break;
                            case EntityTypes.Topic:
                                sender = new TopicMessageSender(Definition.ConnectionString, Definition.EntityPath);
                                break;
                            default:
                                throw new NotImplementedException($"Invalid EntityTypes:{Definition.EntityType}");
                        }
                        azureServiceBusClientAdapter = new AzureServiceBusClientAdapter(sender);
                    }
                }
            }
        }
    }
}
