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

        /// <summary>The segment's name ("Segment 1", ...), as the KPI editor (035) shows it.</summary>
        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set<string>("Name", value); }
        }

        public double MaximumValue
        {
            get { return Get<double>("MaximumValue"); }
            set { Set<double>("MaximumValue", value); }
        }

        public Color Color
        {
            get { return Get<Color>("Color"); }
            set { Set<Color>("Color", value); }
        }
    }
}
