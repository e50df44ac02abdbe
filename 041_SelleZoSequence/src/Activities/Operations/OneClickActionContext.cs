/*
 * Operation context that carries the target instance and the chosen command to a
 * OneClickActionHandler. Both are required, so handlers can rely on them being non-null.
 */
using System;
using SelleZo.Sequence.Operations;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Activities.Operations
{
    public sealed class OneClickActionContext
        : OperationContext
    {
        private readonly Object instance;
        private readonly OneClickActionCommand command;

        /// <summary>
        /// Internal: OneClickActionExecutor builds one for each check or run of a command.
        /// </summary>
        internal OneClickActionContext(OneClickActionHandler handler, Object instance, OneClickActionCommand command)
            : base(handler)
        {
            Guard.ArgumentNotNull("instance", instance);
            Guard.ArgumentNotNull("command", command);
            this.instance = instance;
            this.command = command;
        }

        public Object Instance
        {
            get { return instance; }
        }

        public OneClickActionCommand Command
        {
            get { return command; }
        }
    }
}
