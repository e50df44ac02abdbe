using SelleZo.Sequence.Runtime;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Files.Data.Csv
{
    /// <summary>
    /// Represents a collection of <see cref="CsvFieldDelimiter"/> objects.
    /// </summary>
    [Serializable]
    public class CsvFieldDelimiterCollection : WorkflowElementCollection<CsvFieldDelimiter>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDelimiterCollection"/> class and associates to the reference type owner element.
        /// </summary>
        /// <param name="qualifiedName">The qualified name of the associated property within the owner element.</param>
        /// <param name="owner">The owner reference type workflow element.</param>
        /// <exception cref="ArgumentNullException">The parameters are null.</exception>
        /// <exception cref="ArgumentException">The string parameters are empty.</exception>
        public CsvFieldDelimiterCollection(string qualifiedName, WorkflowElement owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDelimiterCollection"/> class and associates to the owner element and 
        /// the comparer for the elements in the collection.
        /// </summary>
        /// <param name="qualifiedName">The qualified name of the associated property within the owner element.</param>
        /// <param name="owner">The owner reference type workflow element.</param>
        /// <param name="comparer">The <see cref="IEqualityComparer{CsvFieldDelimiter}"/> implementation to use when comparing items.</param>
        public CsvFieldDelimiterCollection(string qualifiedName, WorkflowElement owner, IEqualityComparer<CsvFieldDelimiter> comparer)
            : base(qualifiedName, owner, comparer)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDelimiterCollection"/> class and initializes all serialized data.
        /// </summary>
        /// <param name="info">Contains all the data needed to serialize the collection.</param>
        /// <param name="context">The source of the serialized raw data.</param>
        public CsvFieldDelimiterCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// See base.
        /// </summary>
        protected override ICollection<CsvFieldDelimiter> CreateItemsCollection()
        {
            // Overridden only to return the base collection unchanged; the comparer passed to the
            // constructor decides how duplicate delimiters are treated.
            return base.CreateItemsCollection();
        }
    }
}
