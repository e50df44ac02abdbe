using System;
using SelleZo.Sequence.Jobs.Utility;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Typed service lookup and resource-text formatting used across the jobs part.
    /// </summary>
    internal static class JobsExtensions
    {
        /// <summary>
        /// The service of type T, or null (default) when the provider has none.
        /// </summary>
        internal static T GetService<T>(this IServiceProvider provider)
        {
            return (T)provider.GetService(typeof(T));
        }

        internal static string Format(this string text, params object[] args)
        {
            return RsUtil.Format(text, args);
        }
    }
}
