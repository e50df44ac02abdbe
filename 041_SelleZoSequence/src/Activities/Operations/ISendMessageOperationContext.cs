/*
 * Carries the message to send and whether sending fans out per recipient.
 */
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities.Operations
{
    public interface ISendMessageOperationContext
    {
        Message Message { get; }

        bool UseMultiInstancing { get; }
    }
}
