using System;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// Service lookup through a job host context or a job execution context that fails when the
    /// host has no such service.
    /// </summary>
    public static class ServiceProviderExtensions
    {
        public static T GetServiceWithCheck<T>(this IServiceProvider provider)
        {
            object service = provider.GetService(typeof(T));
            if (service == null)
            {
                throw new InvalidOperationException(Utility.RsUtil.Format(Rs.ExServiceNotAvailable, typeof(T).FullName));
            }
            return (T)service;
        }
    }
}
