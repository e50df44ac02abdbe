/*
 * Abstract base that adds a serialized WorkBatch; the assignment and report messages derive from
 * it.
 */
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract(Namespace = Constants.NotificationsNamespace)]
    internal abstract class MessageWithWorkBatch : Message
    {
        [DataMember]
        public WorkBatch WorkBatch { get; set; }
    }
}
