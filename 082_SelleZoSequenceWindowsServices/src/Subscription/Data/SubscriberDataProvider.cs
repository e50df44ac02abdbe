/*
 * Base class for subscription data providers. Initialize must run before Provider is used, because
 * Provider is null until then. Subclasses implement Subscribe and Unsubscribe through it and
 * return their results in an object array.
 */
using System;
using SelleZo.Sequence.WindowsServices.Subscription.Providers;
using SelleZo.Sequence.Data;
using System.Collections.Specialized;

namespace SelleZo.Sequence.WindowsServices.Subscription.Data
{
    public abstract class SubscriberDataProvider : ISubscriberDataProvider
    {
        private DataProvider provider;

        protected DataProvider Provider
        {
            get { return provider; }
        }

        public abstract void Subscribe(Guid instanceId, int timeout, out object[] output);
        public abstract void Unsubscribe(Guid instanceId, out object[] output);

        public void Initialize(NameValueCollection config)
        {
            // Each call builds a new provider from config and replaces the previous one.
            provider = DataProviderFactory.Create(config);
        }
    }
}
