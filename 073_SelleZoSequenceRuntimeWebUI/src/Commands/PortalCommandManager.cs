/*
 * A command manager whose GetMenu builds a menu by id. It passes a state object holding the
 * provider's ResourceManager, so expressions evaluated for that menu can localize strings.
 */
using System;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.Runtime.Web.UI.Commands
{
    public class PortalCommandManager : CommandManager
    {
        internal PortalCommandManager( PortalCommandManagerProvider commandManagerProvider ) : base( commandManagerProvider ) { }

        internal Menu GetMenu( String id )
        {
            return ( Menu ) GetControl( id, new PortalCommandContextState(
                ( ( PortalCommandManagerProvider ) CommandManagerProvider ).ResourceManager) );
        }
    }
}
