/*
 * Carries the ResourceManager through a command context's State, so compiled expressions can build
 * a manager-backed ResourceManagerView when they are invoked.
 */
using System.Resources;


namespace SelleZo.Sequence.Runtime.Web.UI.Commands
{
    internal class PortalCommandContextState
    {
        private ResourceManager resourceManager;
        public PortalCommandContextState( ResourceManager resourceManager )
        {
            this.resourceManager = resourceManager;
        }

        internal ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }
    }
}
