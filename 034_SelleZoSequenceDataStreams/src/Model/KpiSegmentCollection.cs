/*
 * Narrows the base element collection to KpiSegment items owned by a Kpi; both constructors only
 * forward to the base, one of them for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    [Serializable]
    public sealed class KpiSegmentCollection : DataStreamElementCollection<KpiSegment>
    {
        public KpiSegmentCollection(string qualifiedName, Kpi owner) : base(qualifiedName, owner) { }
        private KpiSegmentCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
