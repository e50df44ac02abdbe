using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Deployment.Mappings
{
    /// <summary>
    /// Defines a mapping member collection that contains a group of MemberMapping objects
    /// that correspond to selected objects that will be matched during the deployment process. 
    /// </summary>
    [Serializable]
    public class MemberMappingCollection : HashSet<MemberMapping>, ICollection, ISerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MemberMappingCollection"/> class.
        /// </summary>
        public MemberMappingCollection()
            : base(new MemberMappingEqualityComparer())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberMappingCollection"/> class.
        /// </summary>
        /// <param name="mappings">The mappings.</param>
        public MemberMappingCollection(IEnumerable<MemberMapping> mappings)
            : base(mappings, new MemberMappingEqualityComparer())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MemberMappingCollection"/> class. For serialization
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> to populate with data. </param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext"/>) for this serialization.</param>
        public MemberMappingCollection(SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }

        /// <summary>
        /// Only a MemberMapping[] destination works here; any other array type throws
        /// InvalidCastException before anything is copied.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
           CopyTo((MemberMapping[])array, index); 
        }

        int ICollection.Count
        {
            get { return Count; }
        }

        /// <summary>
        /// The collection does no locking of its own, so callers that share it across threads must
        /// lock SyncRoot.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            // SyncRoot is the collection itself, so locking on it and locking on the instance are
            // the same lock.
            get { return this; }
        }

        /// <summary>
        /// Gets the matched mappings.
        /// </summary>
        /// <returns></returns>
        public MemberMappingCollection GetMatchedMappings()
        {
            // Matched means TargetMemberInfo is set. SourceMemberInfo must be non-null on every
            // item, or the sort throws. The result uses the same equality comparer, so items it
            // treats as equal end up as one.
            return new MemberMappingCollection(
                this.Where(m => m.TargetMemberInfo != null).OrderBy(m => m.SourceMemberInfo.DisplayName)
                );
        }

        /// <summary>
        /// Gets the not matched mappings.
        /// </summary>
        /// <returns></returns>
        public MemberMappingCollection GetNotMatchedMappings()
        {
            // Not matched means TargetMemberInfo is null. SourceMemberInfo must still be non-null
            // on every item for the sort.
            return new MemberMappingCollection(
                this.Where(m => m.TargetMemberInfo == null).OrderBy(m => m.SourceMemberInfo.DisplayName)
                );
        }

        /// <summary>
        /// Serialization goes through HashSet, which stores the comparer and the elements; the
        /// (info, context) constructor reads that data back.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
