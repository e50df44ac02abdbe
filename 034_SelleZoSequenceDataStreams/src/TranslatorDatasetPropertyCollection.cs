using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Series definitions owned by a VisualTranslator, which the public constructor requires as
    /// owner.
    /// </summary>
    [Serializable]
    public sealed class TranslatorDatasetPropertyCollection : DataStreamElementCollection<TranslatorDatasetProperty>
    {

        /// <summary>
        /// Used only by serialization to rebuild the collection from stored state.
        /// </summary>
        private TranslatorDatasetPropertyCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="TranslatorDatasetPropertyCollection"/> class.
        /// </summary>
        /// <param name="qualifiedName">The qualified name.</param>
        /// <param name="owner">The owner.</param>
        public TranslatorDatasetPropertyCollection(string qualifiedName, VisualTranslator owner)
            : base(qualifiedName, owner)
        {
        }
    }
}
