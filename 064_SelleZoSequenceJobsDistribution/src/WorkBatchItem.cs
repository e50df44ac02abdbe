/*
 * Represents one keyed request in a work batch, with an optional property dictionary. Two items
 * count as equal when their keys are equal and they hold the same number of properties, so two
 * items with key "a" and two differing properties each compare equal.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [DataContract( Namespace = "http://vendor.example/sequence/2008/03/notifications" )]
    public sealed class WorkBatchItem : IEquatable<WorkBatchItem>
    {
        /// <summary>
        /// Unique identifier of request.
        /// </summary>
        [DataMember]
        readonly object key = default (object);

        [IgnoreDataMember]
        public object Key { get { return key; } }

        /// <summary>
        /// Additional properties of the request.
        /// </summary>
        [DataMember]
        public IDictionary<String, Object> Properties { get; set; }

        /// <summary>
        /// Treats a null dictionary as zero properties, so null and an empty dictionary compare and
        /// hash alike.
        /// </summary>
        private int PropertiesCount => Properties?.Count ?? 0;

        private WorkBatchItem () { }

        public WorkBatchItem ( object key )
        {
            this.key = key;
        }

        public bool Equals ( WorkBatchItem other ) => other != null && Key.Equals ( other.Key ) && PropertiesCount == other.PropertiesCount;

        public override bool Equals ( object obj ) => Equals ( obj as WorkBatchItem );

        public override int GetHashCode () => Key.GetHashCode () ^ PropertiesCount.GetHashCode ();
    }
}
