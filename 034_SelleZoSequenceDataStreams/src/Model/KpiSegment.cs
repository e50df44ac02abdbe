using System;
using System.Drawing;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// One coloured range of a KPI, ending at MaximumValue.
    /// </summary>
    [Serializable]
    public class KpiSegment : DataStreamElement
    {
        public KpiSegment() { }

        public decimal MaximumValue
        {
            get { return Get<decimal>("MaximumValue"); }
            set { Set<decimal>("MaximumValue", value); }
        }

        public Color Color
        {
            get { return Get<Color>("Color"); }
            set { Set<Color>("Color", value); }
        }
    }
}
