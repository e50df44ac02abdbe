namespace SelleZo.Sequence.Jobs.Distribution
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Runtime.Serialization;

    using System.Linq;

    /// <summary>
    /// Equality and hash depend only on the batch, so two reports on one batch count as equal
    /// whatever their items hold.
    /// </summary>
    [DataContract(Namespace = "http://sequence.example/sequence/2008/03/notifications")]
    public sealed class WorkBatchReport : IEquatable<WorkBatchReport>, IEquatable<WorkBatch>
    {
        public static WorkBatchReport Empty { get; } = new WorkBatchReport();
        
        [DataMember]
        private readonly WorkBatch workBatch;

        [IgnoreDataMember]
        public WorkBatch WorkBatch => this.workBatch;

        [DataMember]
        private readonly ReadOnlyCollection<WorkBatchItem> succeededItems;

        [IgnoreDataMember]
        public IEnumerable<WorkBatchItem> SucceededItems => this.succeededItems;

        [DataMember]
        private readonly ReadOnlyCollection<FailedWorkBatchItem> failedItems;

        [IgnoreDataMember]
        public IEnumerable<FailedWorkBatchItem> FailedItems => this.failedItems;

        /// <summary>
        /// Backs Empty: the empty batch with no succeeded and no failed items.
        /// </summary>
        private WorkBatchReport() : this(WorkBatch.Empty, new WorkBatchItem[] { }, new FailedWorkBatchItem[] { }) { }

        internal WorkBatchReport(WorkBatch workBatch, IEnumerable<WorkBatchItem> succeededItems, IEnumerable<FailedWorkBatchItem> failedItems)
        {
            this.workBatch = workBatch ?? throw new ArgumentNullException(nameof(workBatch));
            // The items are copied into a list, so later changes to the caller's sequence do not
            // show here.
            this.succeededItems = (succeededItems?.ToList().AsReadOnly()) ?? throw new ArgumentNullException(nameof(succeededItems));
            this.failedItems = (failedItems?.ToList().AsReadOnly()) ?? throw new ArgumentNullException(nameof(failedItems));
        }

        public override int GetHashCode() => this.WorkBatch.GetHashCode();

        public override bool Equals(object obj)
        {
            if (obj is WorkBatchReport thatReport)
            {
                return Equals(thatReport);
            }
            
            if (obj is WorkBatch thatWorkBatch)
            {
                return Equals(thatWorkBatch);
            }
            
            return false;
        }

        public bool Equals(WorkBatch other) => this.WorkBatch.Equals(other);

        /// <summary>
        /// Returns false for a null report, assuming the batch's Equals does so for null.
        /// </summary>
        public bool Equals(WorkBatchReport other) => this.WorkBatch.Equals(other?.WorkBatch);

        /// <summary>
        /// Throws NullReferenceException when the report is null.
        /// </summary>
        public static bool operator ==(WorkBatchReport workBatchReport, WorkBatch workBatch) => workBatchReport.WorkBatch == workBatch;

        public static bool operator !=(WorkBatchReport workBatchReport, WorkBatch workBatch) => workBatchReport.WorkBatch != workBatch;
    }
}
