/*
 * Supplies a reassign operation with its source recipients and replacement message, whether
 * recipient input data survives, and an optional callback.
 */
using System.Collections.ObjectModel;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities.Operations
{
    public interface IReassignMessageOperationContext
    {
        ReadOnlyCollection<Recipient> FromRecipients { get; }

        Message Message { get; }

        bool KeepRecipientInputData { get; }

        ReassignMessageCallBack ReassignCallback { get; }
    }
}
