/*
 * Contract for a disposable keyed cache whose Add takes a CacheItemPolicy and reports whether the
 * entry was stored.
 */
namespace SelleZo.Sequence.Jobs.AzureServiceBus
{
    using System;
    using System.Runtime.Caching;

    public interface IBrokeredMessageMemoryCache : IDisposable
    {
        bool Add<T>(string key, T value, CacheItemPolicy policy);

        T Get<T>(string key);

        void Remove(string key);

        T GetAndRemove<T>(string key);
    }
}
