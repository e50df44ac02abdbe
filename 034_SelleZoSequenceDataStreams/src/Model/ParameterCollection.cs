using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// The where or order-by parameters of a data view.
    /// </summary>
    [Serializable]
    public sealed class ParameterCollection : DataStreamElementCollection<Parameter>
    {
        public ParameterCollection(string qualifiedName, DataView owner) : base(qualifiedName, owner) { }
        private ParameterCollection(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
