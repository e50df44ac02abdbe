using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The KPIs of a data stream, stored with the data stream itself.
    /// </summary>
    [Serializable]
    public sealed class KpiCollection : DataStreamElementCollection<Kpi>
    {
        public KpiCollection(string qualifiedName, DataStream owner) : base(qualifiedName, owner) { }
        private KpiCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Returns null when no KPI has this id.
        /// </summary>
        public Kpi this[Guid id]
        {
            get
            {
                foreach (Kpi item in this)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
                return null;
            }
        }
    }
}
