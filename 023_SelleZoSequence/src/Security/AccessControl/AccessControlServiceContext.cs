using System;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// What modules are built with: the services of the access control service and of its engine.
    /// </summary>
    public sealed class AccessControlServiceContext : IServiceProvider
    {
        private readonly object service;
        private readonly IWorkflowEngine engine;

        internal AccessControlServiceContext(object service, IWorkflowEngine engine)
        {
            this.service = service;
            this.engine = engine;
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public object GetService(Type serviceType)
        {
            if (serviceType.IsInstanceOfType(service))
                return service;
            return engine != null ? engine.GetService(serviceType) : null;
        }

        /// <summary>
        /// The engine's access control data provider; null without an engine or provider.
        /// </summary>
        internal IAccessControlDataProvider DataProvider
        {
            get { return engine != null ? engine.GetDataProvider<IAccessControlDataProvider>() : null; }
        }
    }
}
