using System;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Extension methods for <see cref="IServiceProvider"/>
    /// </summary>
    public static class IServiceProviderExtensions
    {
        /// <typeparam name="T">
        /// Generic type and the return type.
        /// </typeparam>
        /// <param name="serviceProvider">
        /// <see cref="IServiceProvider"/>
        /// In most cases should be an instance of <see cref="ResolverServiceProvider"/>
        /// </param>
        public static T GetService<T>(this IServiceProvider serviceProvider)
        {
            // A missing service gives null for reference types. A registered service of the wrong
            // type throws InvalidCastException.
            return (T)serviceProvider.GetService(typeof(T));
        }
    }
}
