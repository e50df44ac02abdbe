/*
 * Runs a compiled command expression against the FlowtimeCommandContextState held in the command
 * context.
 */
namespace SelleZo.Sequence.Flowtime.Services.Commands
{
    using System;

    using SelleZo.Sequence.Flowtime.Services.Commands.Expressions;
    using SelleZo.Sequence.UI.Commands;

    internal class FlowtimeCompiledExpression : ICompiledExpression
    {
        private Delegate func;

        internal FlowtimeCompiledExpression(Delegate func)
        {
            this.func = func;
        }

        public object Invoke(CommandContext context)
        {

            // State must be a FlowtimeCommandContextState or the cast throws; the item view is
            // reused from the state, while the other two views are created per call.
            var localContext = (FlowtimeCommandContextState)context.State;
            return this.func.DynamicInvoke(null, localContext.ItemView, new ResourceManagerView(localContext.ResourceManager), new ContextView());
        }
    }
}
