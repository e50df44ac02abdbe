using System;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Jobs.Design
{
    /// <summary>
    /// A component of the design-time job host: opened and closed with the host, it holds the
    /// services it adds in its own container, which falls back to the host context's services.
    /// Used by the default factory and the listeners' design-time components.
    /// </summary>
    public class JobHostComponent : IJobHostComponent, IDisposable
    {
        private readonly JobHostContext context;
        private readonly ServiceContainer serviceContainer;

        public JobHostComponent(JobHostContext context)
        {
            this.context = context;
            this.serviceContainer = new ServiceContainer(context);
        }

        protected JobHostContext Context
        {
            get { return this.context; }
        }

        protected IServiceContainer ServiceContainer
        {
            get { return this.serviceContainer; }
        }

        public virtual void Open()
        {
        }

        public virtual void Close()
        {
        }

        public object GetService(Type serviceType)
        {
            return this.serviceContainer.GetService(serviceType);
        }

        public T GetService<T>()
        {
            return (T)GetService(typeof(T));
        }

        public void Dispose()
        {
            this.serviceContainer.Dispose();
        }
    }
}
