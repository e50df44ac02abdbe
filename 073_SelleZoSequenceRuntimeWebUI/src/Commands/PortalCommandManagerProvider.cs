/*
 * At construction, registers every *.Config file in the portal commands folder under shared
 * resources as a command document. It keeps the ResourceManager for menus, creates
 * PortalCommandManager instances on request, and exposes the manager registered under a fixed id
 * as DefaultCommandManager.
 */
using System;
using System.IO;
using System.Resources;
using System.Web.Hosting;
using SelleZo.Sequence.UI.Commands;
using SelleZo.Sequence.Web.Utility;

namespace SelleZo.Sequence.Runtime.Web.UI.Commands
{
    internal class PortalCommandManagerProvider : CommandManagerProvider
    {
        private static Object lockObj = new Object();
        private ResourceManager resourceManager;
        internal PortalCommandManagerProvider( ResourceManager resourceManager ) : base( new PortalCommandManagerCommonServices() ) 
        {
            this.resourceManager = resourceManager;
            // Directory.GetFiles throws if the mapped folder does not exist, so construction fails
            // when the commands folder is missing.
            foreach( var documentPath in Directory.GetFiles( HostingEnvironment.MapPath( PathUtil.SharedResourcesVirtualPath + "Components\\Flowtime\\Config\\Portal\\Commands" ), "*.Config" ) )
                RegisterCommandDocument( new FileBasedCommandDocument( documentPath ) );
        }

        internal ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }

        internal PortalCommandManager DefaultCommandManager
        {
            get
            {
                return ( PortalCommandManager ) GetCommandManager( "sq.ui.commands.ft.portal" );
            }
        }

        /// <summary>
        /// Factory override for the base provider. Passing this lets GetMenu later read
        /// ResourceManager back through its cast.
        /// </summary>
        protected override CommandManager CreateCommandManager()
        {
            return new PortalCommandManager( this );
        }
    }
}
