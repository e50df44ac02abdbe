using System;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Base of every object of a data stream definition (the data stream, its data sources, views,
    /// visuals, dashboards, filters and policies). Values live in the element's property bag, as for
    /// every workflow element.
    /// </summary>
    [Serializable]
    public abstract class DataStreamElement : WorkflowElement
    {
        protected DataStreamElement() { }
    }
}
