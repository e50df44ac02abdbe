namespace SelleZo.Sequence.Activities.Operations
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Operations;
    using SelleZo.Sequence.Activities.Utility;

    /// <summary>
    /// Represents the context of the <see cref="T:SelleZo.Sequence.Activities.Operations.ReassignMessageOperation"/>.
    /// </summary>
    public sealed class ReassignMessageOperationContext : ActivityOperationContext, IReassignMessageOperationContext
    {
        #region Fields

        private readonly ReassignMessageCallBack reassignCallback;
        private readonly ReadOnlyCollection<Recipient> fromRecipients;
        private readonly Message message;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SelleZo.Sequence.Activities.Operations.ReassignMessageOperationContext"/> class.
        /// </summary>
        internal ReassignMessageOperationContext(IOperationHandler handler, ActivityInstance activityInstance, IEnumerable<Recipient> fromRecipients, Message message, ReassignMessageCallBack reassignCallback)
            : base(handler, activityInstance)
        {
            // Copies the recipients into a new list, so later changes to the caller's sequence are
            // not seen. A null sequence throws here.
            this.fromRecipients = new List<Recipient>(fromRecipients).AsReadOnly();
            this.message = message;
            this.reassignCallback = reassignCallback;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the collection of recipients of message
        /// </summary>
        public ReadOnlyCollection<Recipient> FromRecipients
        {
            get
            {
                return fromRecipients;
            }
        }

        /// <summary>
        /// Returns an message.
        /// </summary>
        public Message Message
        {
            get
            {
                return message;
            }
        }

        /// <summary>
        /// Returns a CallBack.
        /// </summary>
        ReassignMessageCallBack IReassignMessageOperationContext.ReassignCallback
        {
            get
            {
                return reassignCallback;
            }
        }

        /// <summary>
        /// Returns whether the input data of the recipient is kept.
        /// </summary>
        bool IReassignMessageOperationContext.KeepRecipientInputData
        {
            get { return true; }
        }

        #endregion
    }
}
