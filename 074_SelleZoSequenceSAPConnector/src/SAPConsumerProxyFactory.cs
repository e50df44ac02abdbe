/*
 * Creates proxies for the types of one compiled SAP consumer, all tied to the connection name
 * given at construction. Each proxy gets fresh settings. Its formatting behavior and instance
 * provider come from a per-type cache, so proxies of the same type share one
 * XmlDynamicMethodFormatBehavior and one SAPConsumerProxyInstanceProvider. CreateReflector keeps
 * the reflector it returns in a field.
 */
using SelleZo.Sequence.Dynamic;
using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.SAPConnector
{
    internal sealed class SAPConsumerProxyFactory : DynamicProxyFactory
    {
        #region Private Fields

        /// <summary>
        /// Set by CreateReflector; null until that override has run.
        /// </summary>
        private SAPConsumerProxyReflector reflector;
        /// <summary>
        /// Read and written only inside the lock in CreateProxy.
        /// </summary>
        private Dictionary<Type, SAPConsumerProxyCachedData> cache;
        private string connectionName;

        #endregion

        #region Class SAPConsumerProxyCachedData

        /// <summary>
        /// Pairs the two per-type objects so one dictionary lookup yields both.
        /// </summary>
        private sealed class SAPConsumerProxyCachedData
        {
            #region Private Fields

            private IDynamicProxyBehavior formatter;
            private IDynamicProxyInstanceProvider instanceProvider;

            #endregion


            #region Instance Construction

            internal SAPConsumerProxyCachedData(IDynamicProxyBehavior formatter, IDynamicProxyInstanceProvider instanceProvider)
            {
                this.formatter = formatter;
                this.instanceProvider = instanceProvider;
            }

            #endregion


            #region Internal Properties
            internal IDynamicProxyBehavior Formatter
            {
                get { return formatter; }
            }

            internal IDynamicProxyInstanceProvider InstanceProvider
            {
                get { return instanceProvider; }
            }
            #endregion
        }

        #endregion

        #region Instance Construction

        /// <summary>
        /// The cache starts empty and only grows; nothing here removes entries.
        /// </summary>
        internal SAPConsumerProxyFactory(DynamicProxyTypeResolver typeResolver, String connectionName) : base(typeResolver)
        {
            this.connectionName = connectionName;
            cache = new Dictionary<Type, SAPConsumerProxyCachedData>();
        }

        #endregion

        #region Internal Properties

        internal String ConnectionName
        {
            get { return connectionName; }
        }

        #endregion

        #region Protected Methods

        protected override DynamicProxyReflector CreateReflector(DynamicProxyTypeResolver typeResolver)
        {
            reflector = new SAPConsumerProxyReflector(this, typeResolver);
            return reflector;
        }

        /// <summary>
        /// A new SAPConsumerProxy with fresh settings is built on every call, while the formatter
        /// and instance provider are reused per proxyType.
        /// </summary>
        protected override DynamicProxy CreateProxy(Type proxyType)
        {
            DynamicProxySettings settings = new DynamicProxySettings();

            settings.SupportsOneWayMethod = false;
            settings.SupportsFormatting = true;
            settings.ShouldReleaseInstance = true;
            
            DynamicProxy proxy = new SAPConsumerProxy(proxyType, this, settings);

            SAPConsumerProxyCachedData cachedData;

            // The lookup and the store run under one lock, so two threads never both create and
            // store an entry for the same type.
            lock (this)
            {
                if (cache.TryGetValue(proxyType, out cachedData) == false)
                {
                     // The first request for a type builds both objects; later requests for that
                     // type get the same pair.
                     cachedData = new SAPConsumerProxyCachedData(new XmlDynamicMethodFormatBehavior(proxyType), new SAPConsumerProxyInstanceProvider(proxyType));
                     cache[proxyType] = cachedData;
                }
            }
            
            // Adding happens outside the lock because the proxy is local to this call.
            proxy.Behaviors.Add(cachedData.Formatter);
            // The extension carries the cached instance provider, so every proxy of this type
            // reports the same provider.
            proxy.Extensions.Add(new SAPConsumerBindingExtension(this, cachedData.InstanceProvider));

            return proxy;
        }

        #endregion
    }
}
