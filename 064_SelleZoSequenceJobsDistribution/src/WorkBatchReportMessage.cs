/*
 * Carries a work batch plus a serialized next batch size, and is routed by type to its own
 * handler.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class WorkBatchReportMessage : MessageWithWorkBatch
    {
        [DataMember]
        public int NextWorkBatchSize { get; set; }
    }
}
