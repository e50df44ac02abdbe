using System;

namespace SelleZo.Sequence.Activities
{
    /// <summary>
    /// Represents a collection of one click action commands.
    /// </summary>
    [Serializable]
    public sealed class OneClickActionCommandCollection
        : WorkflowElementCollection<OneClickActionCommand>
    {
        /// <summary>
        /// Instantiates a new OneClickActionCommandCollection.
        /// </summary>
        /// <param name="qualifiedName">The qualified name of the collection.</param>
        /// <param name="owner">The OneClickAction instance that owns the collection.</param>
        public OneClickActionCommandCollection(String qualifiedName, OneClickAction owner)
            : base(qualifiedName, owner)
        {

        }

        /// <summary>
        /// Used for deserialization.
        /// </summary>
        internal OneClickActionCommandCollection(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {

        }
    }
}
