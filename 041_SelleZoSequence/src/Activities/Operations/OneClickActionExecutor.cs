using System;
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Operations;

namespace SelleZo.Sequence.Activities.Operations
{
    /// <summary>
    /// Provides the executor for performing one click action commands.
    /// </summary>
    public sealed class OneClickActionExecutor
        : OperationExecutor
    {
        private OneClickActionHandler handler;
        private OneClickAction action;
        private Object instance;

        /// <summary>
        /// Instantiates a new OneClickActionExecutor.
        /// </summary>
        /// <param name="instance">The operational instance.</param>
        /// <param name="action">The one click action data.</param>
        /// <param name="handler">The one click action command handler.</param>
        public OneClickActionExecutor(Object instance, OneClickAction action, OneClickActionHandler handler)
        {
            this.instance = instance;
            this.action = action;
            this.handler = handler;
        }

        /// <summary>
        /// Gets the exposed one click action commands.
        /// </summary>
        public OneClickActionCommandCollection Commands
        {
            get { return action.Commands; }
        }

        /// <summary>
        /// Use the overload with the out parameter to learn why a command was refused.
        /// </summary>
        public Boolean CanExecuteCommand(OneClickActionCommand command)
        {
            Exception ex;
            return CanExecuteCommand(command, out ex);
        }

        public Boolean CanExecuteCommand(OneClickActionCommand command, out Exception exception)
        {
            // A new context is built for each call; the check and the execution are separate
            // operations.
            OneClickActionContext context = new OneClickActionContext(handler, instance, command);
            return CanExecuteOperation(context, out exception);
        }

        public void ExecuteCommand(OneClickActionCommand command)
        {
            OneClickActionContext context = new OneClickActionContext(handler, instance, command);
            ExecuteOperation(context);
        }
    }
}
