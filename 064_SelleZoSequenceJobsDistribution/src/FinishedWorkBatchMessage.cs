/*
 * Serializable message carrying a work batch report and a next batch size, both sent as data
 * members.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal sealed class FinishedWorkBatchMessage : Message
    {
        [DataMember]
        public int NextWorkBatchSize { get; set; }

        [DataMember]
        public WorkBatchReport WorkBatchReport { get; set; }
    }
}
