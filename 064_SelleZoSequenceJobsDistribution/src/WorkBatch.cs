using System;
using System.Linq;
using System.Data.SqlTypes;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract( Namespace = "http://vendor.example/sequence/2008/03/notifications" )]
    public sealed class WorkBatch : IEquatable<WorkBatch>
    {
        public static WorkBatch Empty
        {
            get 
            {
                // A new batch each call, so callers cannot alter a shared Id or Timestamp. Both
                // item collections are the shared read-only Empty.
                return new WorkBatch
                {
                    Id = Guid.Empty,
                    Timestamp = SqlDateTime.MinValue.Value,
                    AddedItems = WorkBatchItemsCollection.Empty,
                    RemovedItems = WorkBatchItemsCollection.Empty,
                };
            }
        }

        /// <summary>
        /// Gets or sets the id of the batch.
        /// </summary>
        [DataMember]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the batch.
        /// </summary>
        [DataMember]
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Gets or sets the items added by the batch.
        /// </summary>
        [DataMember]
        public WorkBatchItemsCollection AddedItems { get; set; }

        /// <summary>
        /// Gets or sets the items removed by the batch.
        /// </summary>
        [DataMember]
        public WorkBatchItemsCollection RemovedItems { get; set; }

        public WorkBatch ()
        {
            // Starts with writable empty collections so a new batch never has null item lists.
            // Data contract deserialization skips this constructor.
            AddedItems = new WorkBatchItemsCollection ( 0 );
            RemovedItems = new WorkBatchItemsCollection ( 0 );
        }

        public override int GetHashCode () => Id.GetHashCode ();

        public override bool Equals ( object obj ) => Equals ( obj as WorkBatch );

        /// <summary>
        /// Identity is the Id alone. Timestamp and items are ignored.
        /// </summary>
        public bool Equals ( WorkBatch other ) => ReferenceEquals ( this, other ) || ( other != null && Id == other.Id );

        public override string ToString ()
        {
            return String.Format ( "Id={0}\nAdded Items({1})=[{2}]\nRemoved Items({3})=[{4}]", Id, AddedItems.Count, String.Join ( ",", AddedItems.Keys ), RemovedItems.Count, String.Join ( ",", RemovedItems.Keys ) );
        }

        /// <summary>
        /// The static Equals handles null on either side before calling the override.
        /// </summary>
        public static bool operator == ( WorkBatch a, WorkBatch b ) => Equals ( a, b );

        public static bool operator != ( WorkBatch a, WorkBatch b ) => !Equals ( a, b );
    }
}
