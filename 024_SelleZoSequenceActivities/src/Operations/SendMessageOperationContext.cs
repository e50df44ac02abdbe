namespace SelleZo.Sequence.Activities.Operations
{
    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Operations;
    using SelleZo.Sequence.Activities.Utility;

    /// <summary>
    /// Represents the context of the operation responsible for sending a task.
    /// </summary>
    public sealed class SendMessageOperationContext : ActivityOperationContext, ISendMessageOperationContext
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SelleZo.Sequence.Activities.Operations.SendMessageOperationContext"/> class.
        /// </summary>
        internal SendMessageOperationContext(IOperationHandler handler, ActivityInstance activityInstance, Message task)
            : base(handler, activityInstance)
        {
            this.message = task;
        }

        #endregion

        #region Properties

        private readonly Message message;

        /// <summary>
        /// Returns an message.
        /// </summary>
        public Message Message
        {
            get { return message; }
        }

        /// <summary>
        /// Returns true if message "Is Multi-instanced".
        /// </summary>
        bool ISendMessageOperationContext.UseMultiInstancing
        {
            get { return false; }
        }

        #endregion
    }
}
