using System;
using System.Web.Caching;

namespace SelleZo.Sequence.Flowtime.Controls
{
    /// <summary>
    /// Adds values to the cache or gets them from it.
    /// </summary>
    internal interface ICachable
    {
        /// <summary>
        /// Returns the cached string for the key, adding one when the key is missing.
        /// </summary>
        string AddOrGet(Cache cache, string key);

        /// <summary>
        /// valueFactory receives the key and is expected to run only when the key is missing.
        /// </summary>
        T AddOrGet<T>(Cache cache, string key, Func<string, T> valueFactory);
    }
}
