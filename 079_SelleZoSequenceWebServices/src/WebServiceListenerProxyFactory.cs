namespace SelleZo.Sequence.Web.Services
{
    using System;
    using System.Collections.Generic;
    using Dynamic;

    /// <summary>
    /// Factory for hosted listener proxies; it keeps the access flags it was built with and one
    /// shared formatter per proxy type.
    /// </summary>
    public sealed class WebServiceListenerProxyFactory
        : WebServiceProxyFactory
    {
        internal WebServiceListenerProxyFactory(DynamicProxyTypeResolver typeResolver, WebServiceListenerAccessFlags accessFlags)
            : base(new WebServiceListenerProxyReflector(typeResolver))
        {
            this.accessFlags = accessFlags;
            this.formatters = new Dictionary<Type, IDynamicProxyBehavior>();
        }

        internal WebServiceListenerAccessFlags AccessFlags
        {
            get
            {
                return this.accessFlags;
            }
        }

        protected override DynamicProxy CreateProxy(Type proxyType)
        {
            DynamicProxySettings settings = new DynamicProxySettings();
            settings.SupportsFormatting = true;

            DynamicProxy proxy = new DynamicProxy(proxyType, this, settings);

            // The lookup and the store run under one lock, so readers never see the dictionary
            // while another thread writes to it, and two threads missing at once still store
            // only one formatter for the type.
            IDynamicProxyBehavior formatter;
            lock (this)
            {
                if (!this.formatters.TryGetValue(proxyType, out formatter))
                {
                    formatter = new XmlDynamicMethodFormatBehavior(proxyType);

                    this.formatters[proxyType] = formatter;
                }
            }
            // Every proxy of the same type gets the same formatter instance, so the formatter must
            // not hold per-call state.
            proxy.Behaviors.Add(formatter);

            return proxy;
        }

        private Dictionary<Type, IDynamicProxyBehavior> formatters;
        private WebServiceListenerAccessFlags accessFlags;
    }
}
