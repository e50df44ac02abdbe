/*
 * The context is bound at construction to a service provider, a property and an instance. Every
 * service, including the change service, is fetched from the provider on each call, and if the
 * provider is null every lookup returns null and the change calls do nothing. OnComponentChanging
 * reports a cancelled checkout as false instead of throwing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Forms.Design
{
    /// <summary>
    /// The context a type converter or editor gets for one property of one object on the form
    /// design surface: services come from the designer host, changes are announced through its
    /// component change service.
    /// </summary>
    internal sealed class TypeDescriptorContext : ITypeDescriptorContext
    {
        private readonly IServiceProvider serviceProvider;
        private readonly PropertyDescriptor propertyDescriptor;
        private readonly object instance;

        internal TypeDescriptorContext(IServiceProvider serviceProvider, PropertyDescriptor propertyDescriptor, object instance)
        {
            this.serviceProvider = serviceProvider;
            this.propertyDescriptor = propertyDescriptor;
            this.instance = instance;
        }

        /// <summary>
        /// The change service is not cached, so whichever service the provider returns at the time
        /// of the call is used.
        /// </summary>
        private IComponentChangeService ComponentChangeService
        {
            get { return (IComponentChangeService)this.GetService(typeof(IComponentChangeService)); }
        }

        public IContainer Container
        {
            get { return (IContainer)this.GetService(typeof(IContainer)); }
        }

        public object Instance
        {
            get { return this.instance; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            get { return this.propertyDescriptor; }
        }

        public object GetService(Type serviceType)
        {
            // A null provider makes Container, the change service and every other lookup return
            // null.
            return this.serviceProvider == null ? null : this.serviceProvider.GetService(serviceType);
        }

        /// <summary>
        /// Returns true when no change service is available or when the service accepts the change.
        /// </summary>
        public bool OnComponentChanging()
        {
            IComponentChangeService changeService = this.ComponentChangeService;
            if (changeService != null)
            {
                try
                {
                    changeService.OnComponentChanging(this.instance, this.propertyDescriptor);
                }
                catch (CheckoutException e)
                {
                    // Only the shared Canceled instance, compared by reference, counts as
                    // cancellation. Any other checkout failure is rethrown.
                    if (e == CheckoutException.Canceled)
                    {
                        return false;
                    }
                    throw;
                }
            }
            return true;
        }

        public void OnComponentChanged()
        {
            IComponentChangeService changeService = this.ComponentChangeService;
            if (changeService != null)
            {
                // No old or new value is passed, so listeners learn only which instance and
                // property changed.
                changeService.OnComponentChanged(this.instance, this.propertyDescriptor, null, null);
            }
        }
    }
}
