/*
 * Supplies an ITypeDescriptorContext for a component that may or may not be sited. Everything
 * except the instance, and the context itself as a service, is looked up through the component's
 * site. So a null or unsited component gives a null container, null services and change calls that
 * do nothing.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// The context an editor or converter runs in for a control: the control as the edited
    /// instance, the container and services of its site, and change notifications through the
    /// site's component change service.
    /// </summary>
    internal class TypeDescriptorContext : ITypeDescriptorContext
    {
        private readonly IComponent component;

        public TypeDescriptorContext(IComponent component)
        {
            this.component = component;
        }

        public IContainer Container
        {
            get { return component != null && component.Site != null ? component.Site.Container : null; }
        }

        public object Instance
        {
            get { return component; }
        }

        public PropertyDescriptor PropertyDescriptor
        {
            // No single property is being edited, so this is always null.
            get { return null; }
        }

        public void OnComponentChanged()
        {
            IComponentChangeService changes = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (changes != null)
            {
                // Passing null for the member and both values reports a change to the component as
                // a whole.
                changes.OnComponentChanged(component, null, null, null);
            }
        }

        public bool OnComponentChanging()
        {
            IComponentChangeService changes = (IComponentChangeService)GetService(typeof(IComponentChangeService));
            if (changes != null)
            {
                try
                {
                    changes.OnComponentChanging(component, null);
                }
                catch (CheckoutException ex)
                {
                    // A cancelled checkout means the edit must not go ahead and is reported as
                    // false; any other checkout failure propagates. With no change service, the
                    // edit is allowed.
                    if (ex == CheckoutException.Canceled)
                    {
                        return false;
                    }
                    throw;
                }
            }
            return true;
        }

        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(ITypeDescriptorContext))
            {
                return this;
            }
            return component != null && component.Site != null ? component.Site.GetService(serviceType) : null;
        }
    }
}
