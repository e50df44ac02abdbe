/*
 * Carries the inputs of a recall-message operation. The handler and activity instance go to the
 * base operation context. This class keeps a fixed list of recipients and the callback to invoke
 * for the recall. Both are set once in the constructor and exposed read-only.
 */
namespace SelleZo.Sequence.Activities.Operations
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using SelleZo.Sequence.Messaging;
    using SelleZo.Sequence.Security;
    using SelleZo.Sequence.Operations;
    using SelleZo.Sequence.Activities.Utility;

    /// <summary>
    /// Represents the context of the <see cref="T:SelleZo.Sequence.Activities.Operations.RecallMessageOperation"/>.
    /// </summary>
    public sealed class RecallMessageOperationContext : ActivityOperationContext, IRecallMessageOperationContext
    {
        #region Fields

        private readonly ReadOnlyCollection<Recipient> recipients;
        private readonly RecallMessageCallBack recallCallback;

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="T:SelleZo.Sequence.Activities.Operations.RecallMessageOperationContext"/> class.
        /// </summary>
        internal RecallMessageOperationContext(IOperationHandler handler, ActivityInstance activityInstance, IEnumerable<Recipient> recipients, RecallMessageCallBack recallCallback)
            : base(handler, activityInstance)
        {
            // Copying into a new list enumerates the source exactly once and detaches the
            // snapshot, so later changes to the caller's collection are not seen. A null sequence
            // makes the List constructor throw ArgumentNullException.
            this.recipients = new List<Recipient>(recipients).AsReadOnly();
            // Stored as given with no null check.
            this.recallCallback = recallCallback;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Returns the collection of recipients of message
        /// </summary>
        public ReadOnlyCollection<Recipient> Recipients
        {
            get
            {
                return recipients;
            }
        }

        /// <summary>
        /// Returns a CallBack.
        /// </summary>
        public RecallMessageCallBack RecallCallback
        {
            get
            {
                return recallCallback;
            }
        }

        #endregion
    }
}
