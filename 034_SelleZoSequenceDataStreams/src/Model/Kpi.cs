using System;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// A key performance indicator of a data stream: a scale from MinimumValue split into
    /// coloured segments, each ending at its MaximumValue. Gauges show their value against it.
    /// </summary>
    [Serializable]
    public class Kpi : DataStreamElement
    {
        public Kpi() { }

        public Guid Id
        {
            get { return Get<Guid>("Id"); }
        }

        public string Name
        {
            get { return Get<string>("Name"); }
            set { Set<string>("Name", value); }
        }

        public double MinimumValue
        {
            get { return Get<double>("MinimumValue"); }
            set { Set<double>("MinimumValue", value); }
        }

        public KpiSegmentCollection Segments
        {
            get { return GetOrCreate<KpiSegmentCollection>("Segments"); }
        }

        protected override void Init()
        {
            base.Init();

            if (Id == Guid.Empty)
            {
                Set("Id", Guid.NewGuid());
            }
        }
    }
}
