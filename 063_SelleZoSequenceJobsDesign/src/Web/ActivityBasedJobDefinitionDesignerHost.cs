/*
 * A designer host for activity-based job definitions that answers requests for
 * IComponentAuthorizationService with its own nested implementation, which grants read and write
 * access for every component and host. All other service types go to the base
 * ComponentDesignerHost. One authorization instance is created per host and returned on every
 * request.
 */
using System;
using System.ComponentModel.Design;
using System.Web;
using SelleZo.Sequence.Design.Web;

namespace SelleZo.Sequence.Jobs.Design.Web
{
    internal class ActivityBasedJobDefinitionDesignerHost : ComponentDesignerHost
    {
        private IComponentAuthorizationService authorizationService;

        internal ActivityBasedJobDefinitionDesignerHost(HttpContext context, IServiceContainer serviceContainer)
            : base(context, serviceContainer)
        {
            this.authorizationService = new AlwaysAllowedComponentAuthorizationService();
        }

        public override object GetService(Type serviceType)
        {
            // The comparison is on the exact Type, so only a request for
            // IComponentAuthorizationService itself is intercepted.
            if (serviceType == typeof(IComponentAuthorizationService))
            {
                return authorizationService;
            }
            return base.GetService(serviceType);
        }

        private class AlwaysAllowedComponentAuthorizationService : IComponentAuthorizationService
        {
            public bool CheckReadAccess(object component, ComponentDesignerHost host)
            {
                return true;
            }

            public bool CheckWriteAccess(object component, ComponentDesignerHost host)
            {
                return true;
            }
        }
    }
}
