using System;
using System.Collections.ObjectModel;

namespace SelleZo.Sequence.Monitoring
{
    /// <summary>
    /// An indicator that a chart's values are read against.
    /// </summary>
    [Serializable]
    public class Indicator
    {
        public Indicator(Guid id, string name, string description)
        {
            Id = id;
            Name = name;
            Description = description;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>
    /// The indicators the monitoring store holds.
    /// </summary>
    [Serializable]
    public class IndicatorCollection : Collection<Indicator>
    {
    }
}
