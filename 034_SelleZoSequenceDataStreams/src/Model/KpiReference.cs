using System;
using System.Linq;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Reference from a visual to a KPI of its data stream, by id.
    /// </summary>
    [Serializable]
    public sealed class KpiReference : DataStreamElementReference
    {
        public KpiReference() { }
        public KpiReference(Guid kpiId) : base(kpiId) { }

        /// <summary>
        /// The referenced KPI, or null when the reference is empty, not inside a data stream, or the
        /// data stream has no KPI with this id.
        /// </summary>
        public Kpi KPI
        {
            get
            {
                if (ToId != Guid.Empty)
                {
                    DataStream container = null;
                    for (DataStreamElement parent = Parent as DataStreamElement; parent != null && container == null; parent = parent.Parent as DataStreamElement)
                    {
                        container = parent as DataStream;
                    }

                    if (container != null)
                    {
                        return container.Kpis.SingleOrDefault(k => k.Id == ToId);
                    }
                }
                return null;
            }
        }
    }
}
