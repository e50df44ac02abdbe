/*
 * Holds job host mappings as a HashSet keyed by job ID through JobHostMappingEqualityComparer.
 * Adding a second mapping for a job already present is ignored, and Add returns false. The set is
 * also exposed through the non-generic ICollection interface, and binary serialization is handed
 * to HashSet.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Deployment.Mappings
{
    [Serializable()]
    public class JobHostMappingCollection : HashSet<JobHostMapping>, ICollection, IEnumerable, ISerializable
    {
        public JobHostMappingCollection()
            : base(new JobHostMappingEqualityComparer())
        {
        }

        public JobHostMappingCollection(IEnumerable<JobHostMapping> mappings)
            : base(mappings, new JobHostMappingEqualityComparer())
        {
        }

        void ICollection.CopyTo(Array array, int index)
        {
            // The array must really be a JobHostMapping[]; any other array type makes this cast
            // throw InvalidCastException.
            JobHostMapping[] dummy = (JobHostMapping[])array;
            this.CopyTo(dummy, index);
        }

        int ICollection.Count
        {
            get { return this.Count; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        #region ISerializable Members

        public JobHostMappingCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
