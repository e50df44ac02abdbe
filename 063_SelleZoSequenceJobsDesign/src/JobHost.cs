/*
 * Runs a set of configured job host components through a lifecycle. Start builds the shared
 * JobHostContext once, discards components from an earlier run, asks JobHostComponentFactory for a
 * fresh set and opens each one in list order. Stop only closes the current components and leaves
 * them in the list, so the next Start or Dispose disposes them. The context uses the host itself
 * as its service provider, so a component's service lookup goes from the context to the host and
 * then to the provider given to the constructor. Before the first Start the component list is
 * empty and the context is null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace SelleZo.Sequence.Jobs.Design
{
    /// <summary>
    /// Represents a Job Host.
    /// </summary>
    internal sealed class JobHost : IServiceProvider, IDisposable
    {
        /// <summary>
        /// Set by the first Dispose so that repeat calls skip disposing.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Every GetService call on the host, and through the context on its components, is
        /// answered here; the constructor rejects null.
        /// </summary>
        private IServiceProvider serviceProvider;
        private JobHostContext context;
        /// <summary>
        /// Filled by LoadComponents and emptied by DisposeComponents; Open, Close and Dispose all
        /// walk it in the order the factory produced.
        /// </summary>
        private IList<IJobHostComponent> components;

        /// <summary>
        /// Initializes a new instance of the <see cref="JobHost" /> class.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        public JobHost(IServiceProvider serviceProvider)
        {
            // Throws ArgumentNullException named serviceProvider, so GetService can use the field
            // without a null check.
            Utility.Guard.ArgumentNotNull("serviceProvider", serviceProvider);
            this.serviceProvider = serviceProvider;
            this.components = new List<IJobHostComponent>();
        }

        /// <summary>
        /// Gets the components.
        /// </summary>
        /// <value>
        /// The components.
        /// </value>
        internal IList<IJobHostComponent> Components
        {
            // Returns the live list rather than a copy, so anything a caller adds or removes is
            // opened, closed and disposed along with the loaded components.
            get { return this.components; }
        }

        /// <summary>
        /// Gets the job host context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        internal JobHostContext JobHostContext
        {
            // Null until the first Start; the same context object is kept for every later restart.
            get { return this.context; }
        }

        /// <summary>
        /// Starts the host.
        /// </summary>
        public void Start()
        {
            // Because the context is created only once, components from every run share one
            // context and its registered commands.
            if (context == null)
            {
                // Passing this makes the context forward service requests to the host's
                // GetService.
                this.context = new JobHostContext(this);
            }

            // Clearing first lets Start run again after Stop without piling a second set on top of
            // the first; the old components are disposed, not reopened.
            DisposeComponents();
            LoadComponents();
            // If one Open throws, the components after it stay loaded but unopened.
            OpenComponents();
        }

        /// <summary>
        /// Stops this host.
        /// </summary>
        public void Stop()
        {
            // Components are closed but kept, so a later Start disposes and replaces them rather
            // than reopening them.
            CloseComponents();
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>
        /// A service object of type <paramref name="serviceType" />.
        /// -or-
        /// null if there is no service object of type <paramref name="serviceType" />.
        /// </returns>
        public object GetService(Type serviceType)
        {
            return serviceProvider.GetService(serviceType);
        }
        
        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            if (!disposed)
            {
                // Disposes without calling Close first; components that do not implement
                // IDisposable are only dropped from the list.
                DisposeComponents();
                this.disposed = true;
            }
        }

        /// <summary>
        /// Disposes the loaded components and empties the list.
        /// </summary>
        private void DisposeComponents()
        {
            // OfType selects only the components that implement IDisposable; the others are just
            // removed by the Clear below.
            foreach (var component in this.components.OfType<IDisposable>())
            {
                component.Dispose();
            }

            this.components.Clear();
        }

        /// <summary>
        /// Loads the components.
        /// </summary>
        private void LoadComponents()
        {
            // The factory builds a new list on each call, so each Start gets new component
            // instances in configured order.
            foreach (var component in JobHostComponentFactory.CreateComponents(this.context))
            {
                this.components.Add(component);
            }
        }

        /// <summary>
        /// Opens the loaded components.
        /// </summary>
        private void OpenComponents()
        {
            foreach (var component in this.components)
            {
                component.Open();
            }
        }

        /// <summary>
        /// Closes the loaded components.
        /// </summary>
        private void CloseComponents()
        {
            foreach (var component in this.components)
            {
                component.Close();
            }
        }
    }
}
