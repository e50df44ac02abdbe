/*
 * Process-wide cache that hands out one HttpClient per URL. The first request for a URL takes a
 * client from ModuleServiceProvider, and every later request for the same string reuses that
 * client. The singleton is built lazily, and DeconstructSingleton swaps in a fresh, empty one.
 */
using SelleZo.Sequence.IdentityModel.OpenIdConnect.Infrastructure;
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace SelleZo.Sequence.IdentityModel.OpenIdConnect.Handling
{
    public class HttpClientCollection
    {
        /// <summary>
        /// Gets the singleton instance of <see cref="HttpClientCollection"/>.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static HttpClientCollection Instance
        {
            get { return _lazilyInitializedInstance.Value; }
        }

        Lazy<Dictionary<string, HttpClient>> _HttpClientCollectionInitializer = new Lazy<Dictionary<string, HttpClient>>(
            () => new Dictionary<string, HttpClient>(), isThreadSafe: true);

        private HttpClientCollection() { }

        public HttpClient GetHttpClient(string url)
        {
            lock (lockObj)
            {
                // Keys use the dictionary's default ordinal comparison, so URLs that differ only
                // in case or a trailing slash get separate clients.
                if (!_HttpClientCollectionInitializer.Value.ContainsKey(url))
                {
                    _HttpClientCollectionInitializer.Value.Add(url, ModuleServiceProvider.ServiceProvider.GetService<HttpClient>());
                }
                return _HttpClientCollectionInitializer.Value[url];
            }
        }

        internal void ClearHttpClients()
        {
            _HttpClientCollectionInitializer.Value.Clear();
        }


        /// <summary>
        /// resets itself to a newly created instance lazily
        /// </summary>
        internal static void DeconstructSingleton()
        {
            // Clients held by the old instance are neither cleared nor disposed here, and callers
            // that kept a reference to it go on using it.
            _lazilyInitializedInstance = new Lazy<HttpClientCollection>(() => new HttpClientCollection(), isThreadSafe: true);
        }

        /// <summary>
        /// The singleton that will be instantiated lazily
        /// </summary>
        static Lazy<HttpClientCollection> _lazilyInitializedInstance =
            new Lazy<HttpClientCollection>(() => new HttpClientCollection(), isThreadSafe: true);

        /// <summary>
        /// Static, so one lock serves every instance, including those created after
        /// DeconstructSingleton.
        /// </summary>
        static object lockObj = new object();
    }
}
