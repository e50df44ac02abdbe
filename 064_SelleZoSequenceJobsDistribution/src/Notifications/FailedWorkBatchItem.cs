namespace SelleZo.Sequence.Jobs.Distribution
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// The namespace string is part of the serialized contract; changing it breaks data exchanged
    /// with other peers.
    /// </summary>
    [DataContract(Namespace = "http://sequence.example/sequence/2008/03/notifications")]
    public sealed class FailedWorkBatchItem
    {
        [DataMember]
        public WorkBatchItem WorkBatchItem { get; private set; }

        [DataMember]
        public Exception Exception { get; private set; }

        public FailedWorkBatchItem(WorkBatchItem workBatchItem, Exception exception)
        {
            this.WorkBatchItem = workBatchItem ?? throw new ArgumentNullException(nameof(workBatchItem));
            // Exception may be null; only the item is required.
            this.Exception = exception;
        }

        /// <summary>
        /// Kept for the serializer.
        /// </summary>
        private FailedWorkBatchItem() { }
    }
}
