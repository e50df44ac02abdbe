/*
 * Wraps a compiled expression delegate. On each Invoke it supplies new context, resources and
 * configuration views, taking the ResourceManager from the context's PortalCommandContextState.
 */
using System;
using SelleZo.Sequence.Runtime.Web.UI.Commands.Expressions;
using SelleZo.Sequence.UI.Commands;

namespace SelleZo.Sequence.Runtime.Web.UI.Commands
{
    internal class PortalCompiledExpression : ICompiledExpression
    {
        private Delegate func;

        internal PortalCompiledExpression( Delegate func )
        {
            this.func = func;
        }

        public Object Invoke( CommandContext context )
        {
            // State must be a PortalCommandContextState; a state of any other type throws here.
            var state = (PortalCommandContextState)context.State;
            return func.DynamicInvoke( null, 
                new ContextView(), new ResourceManagerView( state.ResourceManager ),
                new ConfigurationView());
        }
    }
}
