using System;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Describes one data series for a translator: its name, the property supplying values, and how
    /// it is rendered.
    /// </summary>
    [Serializable]
    public sealed class TranslatorDatasetProperty : DataStreamElement
    {

        /// <summary>
        /// Gets or sets the name of the series.
        /// </summary>
        /// <value>
        /// The name of the series.
        /// </value>
        public string SeriesName
        {
            get { return Get<string>("SeriesName"); }
            set { Set("SeriesName", value); }
        }

        /// <summary>
        /// Gets or sets the value property.
        /// </summary>
        /// <value>
        /// The value property.
        /// </value>
        public string ValueProperty
        {
            get { return Get<string>("ValueProperty"); }
            set { Set("ValueProperty", value); }
        }

        /// <summary>
        /// Kept as a free-form string; this class does not check it against any list of render
        /// kinds.
        /// </summary>
        public string RenderAs
        {
            get { return Get<string>("RenderAs"); }
            set { Set("RenderAs", value); }
        }
    }
}
