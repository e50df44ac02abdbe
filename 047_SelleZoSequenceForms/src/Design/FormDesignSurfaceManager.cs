/*
 * Fills the manager's service container once, in the constructor, so every surface created through
 * CreateDesignSurfaceCore, always a FormDesignSurface, can resolve these services. One
 * TypeResolutionService answers both type resolution and type discovery, and one ReferenceManager
 * serves both reference and user-control type resolution.
 */
using System;
using System.ComponentModel.Design;
using System.Web.UI;
using System.Web.UI.Design;
using SelleZo.Sequence.Forms.Design.Intellisense;
using SelleZo.Sequence.Forms.Design.Services;

namespace SelleZo.Sequence.Forms.Design
{
    internal class FormDesignSurfaceManager : DesignSurfaceManager
    {
        internal FormDesignSurfaceManager(IServiceProvider provider)
                : base(provider)
        {
            this.ServiceContainer.AddService(typeof(IComponentDesignerDebugService), ComponentDesignerDebugService.Instance);
            this.ServiceContainer.AddService(typeof(DesignSurfaceManager), this);
            this.ServiceContainer.AddService(typeof(IHelpService), new HelpService());
            var typeService = new TypeResolutionService();
            this.ServiceContainer.AddService(typeof(ITypeResolutionService), typeService);
            this.ServiceContainer.AddService(typeof(ITypeDiscoveryService), typeService);
            this.ServiceContainer.AddService(typeof(WebConfigurationProvider), new WebConfigurationProvider(this));
            this.ServiceContainer.AddService(typeof(IWebApplication), new WebApplication(this));
            // FormDocumentLoader.Load casts the WebFormsReferenceManager service back to
            // ReferenceManager, and IWebApplication back to WebApplication, so these registrations
            // must keep those concrete types.
            var refManager = new ReferenceManager(this);
            this.ServiceContainer.AddService(typeof(WebFormsReferenceManager), refManager);
            this.ServiceContainer.AddService(typeof(IUserControlTypeResolutionService),
                                             refManager);
            this.ServiceContainer.AddService(typeof(IAspAutoCompleteService), new AspAutoCompleteService(this));
            // This is the loader FormDocumentLoader asks for when it flushes or reloads the
            // document.
            this.ServiceContainer.AddService(typeof(FormDesignerLoader), new FormDesignerLoader());
        }

        protected override DesignSurface CreateDesignSurfaceCore(IServiceProvider parentProvider)
        {
            return new FormDesignSurface(parentProvider);
        }
    }
}
