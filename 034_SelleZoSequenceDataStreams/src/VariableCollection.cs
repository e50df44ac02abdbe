using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Variables belong to a DataStream, which the public constructor requires as owner.
    /// </summary>
    [Serializable]
    public sealed class VariableCollection : DataStreamElementCollection<Variable>
    {
        /// <summary>
        /// Used only by serialization to rebuild the collection from stored state.
        /// </summary>
        private VariableCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="VariableCollection"/> class.
        /// </summary>
        /// <param name="qualifiedName">The qualified name.</param>
        /// <param name="owner">The owner.</param>
        public VariableCollection(string qualifiedName, DataStream owner)
            : base(qualifiedName, owner)
        {
        }
    }
}
