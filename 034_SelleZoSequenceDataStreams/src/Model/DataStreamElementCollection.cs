using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Collection of data stream elements owned by one element; named by the property that holds it.
    /// </summary>
    [Serializable]
    public abstract class DataStreamElementCollection<T> : WorkflowElementCollection<T>
        where T : DataStreamElement
    {
        protected DataStreamElementCollection(string qualifiedName, DataStreamElement owner)
            : base(qualifiedName, owner)
        {
        }

        protected DataStreamElementCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
