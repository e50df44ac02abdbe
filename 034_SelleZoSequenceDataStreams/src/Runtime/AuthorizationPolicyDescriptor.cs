/*
 * Wraps one authorization policy together with the data stream configuration it was read from. It
 * resolves the filter handler factory for that policy on first use. The factory is looked up from
 * the configuration's services by the policy's runtime type, with this descriptor passed along.
 */
using System;

namespace SelleZo.Sequence.DataStreams.Runtime
{
    public sealed class AuthorizationPolicyDescriptor
    {
        private Lazy<IFilterRequestHandlerFactory> handlerFactory;
        private readonly AuthorizationPolicy authorizationPolicy;
        private readonly IDataStreamConfiguration configuration;

        internal AuthorizationPolicyDescriptor(AuthorizationPolicy authorizationPolicy, IDataStreamConfiguration configuration)
        {
            this.authorizationPolicy = authorizationPolicy;
            this.configuration = configuration;

            // ExecutionAndPublication runs the factory lookup once; concurrent readers of
            // HandlerFactory wait for it and share the one result.
            this.handlerFactory = new Lazy<IFilterRequestHandlerFactory>(
                () => CreateFilterRequestHandlerFactory(),
                System.Threading.LazyThreadSafetyMode.ExecutionAndPublication);
        }

        public string Name => authorizationPolicy.Name;

        public AuthorizationPolicy AuthorizationPolicy => authorizationPolicy;

        public IDataStreamConfiguration Configuration => configuration;

        public IFilterRequestHandlerFactory HandlerFactory => handlerFactory.Value;

        private IFilterRequestHandlerFactory CreateFilterRequestHandlerFactory()
        {
            return configuration.Services.GetService<IRequestHandlerFactories<IFilterRequestHandlerFactory>>().GetFactory(this.authorizationPolicy.GetType(), this);
        }
    }
}
