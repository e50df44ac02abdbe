using System;

namespace SelleZo.Sequence.Jobs.Distribution
{
    public static class IServiceProviderExtensions
    {
        /// <summary>
        /// Gets the <paramref name="serviceProvider"/> service of type <code>typeof(T)</code>.
        /// </summary>
        /// <typeparam name="T">Type of the service.</typeparam>
        /// <param name="serviceProvider">The service container to be asked for service of type <code>typeof(T)</code> by calling its <see cref="IServiceProvider.GetService(Type)">GetService</see>.</param>
        /// <returns>A service object of type <code>typeof(T)</code> or <c>null</c> if there is no service object of type T.</returns>
        public static T GetService<T>(this IServiceProvider serviceProvider)
        {
            // Casting null to a value type T throws; for reference types a missing service returns
            // null. A null provider throws NullReferenceException.
            return (T)serviceProvider.GetService(typeof(T));
        }
    }
}
