/*
 * Adds a replace operation to IServiceContainer by removing any existing registration before
 * adding the new instance.
 */
using System;
using System.ComponentModel.Design;

namespace SelleZo.Sequence.Design.Web
{
    public static class ServiceContainerExtensions
    {
        public static void ReplaceService(this IServiceContainer serviceContainer, Type serviceType, object serviceInstance)
        {
            // Removing first lets a type that is already registered be swapped for a new instance,
            // because AddService on its own rejects a type that is already present.
            serviceContainer.RemoveService(serviceType);
            serviceContainer.AddService(serviceType, serviceInstance);
        }
    }
}
