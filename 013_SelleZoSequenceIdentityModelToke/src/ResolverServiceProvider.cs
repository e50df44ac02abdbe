using System;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    internal class ResolverServiceProvider : IServiceProvider
    {
        ServiceContainer serviceContainer;

        public ResolverServiceProvider(IServiceProvider serviceProvider)
        {
            // Lookups that are not registered here fall through to the parent provider.
            this.serviceContainer = new ServiceContainer(serviceProvider);

            // These defaults are registered once per provider, so every resolver built from it
            // shares one throttle and one cache.
            Add<IRejectionThrottle>(new ConstantBackoffRejectionThrottle(new DateTimeServiceProvider(), 30000));
            Add<ITokenIssuerSigningKeyResolverAdapterFactory>(new TokenIssuerSigningKeyResolverAdapterFactory());

            // A single shared cache means that keys fetched for one identity provider can match
            // tokens for another.
            Add<SecurityKeyCache>(new SecurityKeyCache());
        }

        /// <summary>
        /// Call only if you want to override a default service provider.
        /// </summary>
        public void Add<T>(T instance)
        {
            // ServiceContainer throws if the type is already registered, so any existing
            // registration is removed first and the new instance replaces it.
            serviceContainer.RemoveService(typeof(T));
            serviceContainer.AddService(typeof(T), instance);
        }

        public object GetService(Type serviceType)
        {
            return serviceContainer.GetService(serviceType);
        }
    }
}
