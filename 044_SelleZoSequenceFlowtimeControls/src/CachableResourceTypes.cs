/*
 * A file-content cache backed by the ASP.NET Cache, keyed by file path. On a miss the value
 * factory is run and the result is inserted with a file dependency and no expiry, so an entry
 * stays until its file changes. The default factory reads the file as text under the process
 * identity and logs read errors instead of throwing. CachableResourceTypes exposes the
 * assembly-qualified name of the cache class as a string.
 */
using System;
using System.Reflection;
using System.Web;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Extensions;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using System.IO;
using System.Web.Caching;

namespace SelleZo.Sequence.Flowtime.Controls
{
    internal class CachableFileResource : ICachable
    {

        public T AddOrGet<T>(Cache cache, String key, Func<String, T> valueFactory)
        {
            // A miss returns null from Cache.Get, which sends the lookup to the factory.
            var result = (T)cache.Get(key);
            if (result == null)
            {
                result = CacheNewValueByKey(cache, key, valueFactory);
            }
            return result;
        }

        public string AddOrGet(Cache cache, String key)
        {
            // The non-generic form returns the cached value as text, or reads the file at the key
            // path and caches its contents.
            return cache.Get(key)?.ToString() ?? CacheNewValueByKey<string>(cache, key, GetResourceValue);
        }

        private static T CacheNewValueByKey<T>(Cache cache, String path, Func<String, T> valueFactory)
        {
            var result = valueFactory(path);
            // The key doubles as the path watched by CacheDependency, so the key must be a
            // physical file path. NotRemovable keeps the entry from being evicted under memory
            // pressure.
            cache.Insert(path, // Key
                            result, //Value
                            new CacheDependency(path), //File changed dependency
                            System.Web.Caching.Cache.NoAbsoluteExpiration,  //Absolute Expiration
                            System.Web.Caching.Cache.NoSlidingExpiration, //Sliding Expiration
                            CacheItemPriority.NotRemovable, //Priority 
                            null); //Callback method
            return result;
        }

        private static string GetResourceValue(String path)
        {
            var content = string.Empty;
            try
            {
                // Reverting to the process identity means the file is read with the app pool's
                // rights rather than the impersonated user's.
                using (SecurityManager.RevertToSelf())
                {
                    using (StreamReader sr = File.OpenText(path))
                    {
                        content = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception error)
            {
                // On failure the empty string is returned, and the caller caches that empty
                // content as well.
                DiagnosticUtility.Runtime.TraceErrorData(error);
            }
            return content;
        }
    }

    
    
    public struct CachableResourceTypes
    {
        internal static string FileResource
        {
            get
            {
                // The assembly-qualified name lets the type be resolved from a string at runtime.
                return "SelleZo.Sequence.Flowtime.Controls.CachableFileResource, " + Assembly.GetExecutingAssembly().FullName;
            }
        }
    }
}
