/*
 * Holds one activity instance's record as a data contract, named and namespaced by
 * WorkflowProtocolOMConstants, so DataContractSerializer can read and write it; Clone gives a
 * shallow copy. Every property except UpdatedById carries [DataMember].
 */
using System;
using System.Runtime.Serialization;

using SelleZo.Sequence.Localization;

namespace SelleZo.Sequence.Data
{
    [DataContract(Name = WorkflowProtocolOMConstants.ActivityInstanceObjectName, Namespace = WorkflowProtocolOMConstants.ProtocolNamespace)]
    internal sealed class ActivityInstanceMetadata : ICloneable
    {
        internal ActivityInstanceMetadata() { }

        [DataMember]
        internal long Id { get; set; }

        [DataMember]
        internal Guid ActivityId { get; set; }

        [DataMember]
        internal int ActivityOldId { get; set; }

        [DataMember]
        internal long WorkflowInstanceId { get; set; }

        [DataMember]
        internal DateTime CreatedAt { get; set; }

        [DataMember]
        internal int CreatedById { get; set; }

        [DataMember]
        internal int CreatedByOriginalId { get; set; }

        [DataMember]
        internal DateTime? CompletedAt { get; set; }

        [DataMember]
        internal DateTime? UpdatedAt { get; set; }

        /// <summary>
        /// Without [DataMember] the data contract serializer skips this property, so it comes back
        /// null after a round trip while UpdatedByOriginalId is kept.
        /// </summary>
        internal int? UpdatedById { get; set; }

        [DataMember]
        internal int? UpdatedByOriginalId { get; set; }

        [DataMember]
        internal long? SourceActivityInstanceId { get; set; }

        [DataMember]
        internal DataKey KeyValue { get; set; }

        [DataMember]
        internal ActivityInstanceStatus Status { get; set; }

        [DataMember]
        internal byte SubStatus { get; set; }

        [DataMember]
        internal ActivityInstanceResult Result { get; set; }

        /// <summary>
        /// Typed as object, so the serializer has to know the runtime type of whatever is stored
        /// here.
        /// </summary>
        [DataMember]
        internal object Value { get; set; }

        [DataMember]
        internal int? FetchedById { get; set; }

        [DataMember]
        internal WorkflowRedirectMode RedirectFlag { get; set; }
        #region ICloneable Members

        public object Clone()
        {
            // MemberwiseClone copies fields one level deep, so the copy and the original share the
            // same Value object reference.
            return this.MemberwiseClone();
        }

        #endregion

    }
}
