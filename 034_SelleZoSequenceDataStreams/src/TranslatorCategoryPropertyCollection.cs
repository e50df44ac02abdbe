using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.DataStreams
{
    /// <summary>
    /// Category property entries owned by a VisualTranslator, as the public constructor requires.
    /// </summary>
    [Serializable]
    public sealed class TranslatorCategoryPropertyCollection : DataStreamElementCollection<TranslatorCategoryProperty>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TranslatorCategoryPropertyCollection"/> class.
        /// </summary>
        /// <param name="qualifiedName">The qualified name.</param>
        /// <param name="owner">The owner.</param>
        public TranslatorCategoryPropertyCollection(string qualifiedName, VisualTranslator owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Used only by serialization to rebuild the collection from stored state.
        /// </summary>
        private TranslatorCategoryPropertyCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
