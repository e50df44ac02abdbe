/*
 * Gives a recall operation the recipients to withdraw the message from and an optional callback.
 */
using System.Collections.ObjectModel;

using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities.Operations
{
    public interface IRecallMessageOperationContext
    {
        ReadOnlyCollection<Recipient> Recipients { get; }

        RecallMessageCallBack RecallCallback { get; }
    }
}
