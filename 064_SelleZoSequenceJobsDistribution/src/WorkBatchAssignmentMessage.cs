/*
 * Carries a work batch; its type routes it to the assignment handler.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class WorkBatchAssignmentMessage : MessageWithWorkBatch
    {
    }
}
