using SelleZo.Sequence.Runtime;
using System;
using System.Runtime.Serialization;

namespace SelleZo.Sequence.Files.Data.Csv
{
    /// <summary>
    /// Represents a collection of <see cref="CsvFieldDefinition"/> objects.
    /// </summary>
    [Serializable]
    public sealed class CsvFieldDefinitionCollection : WorkflowElementCollection<CsvFieldDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDefinitionCollection"/> class and associates to the reference type owner element.
        /// </summary>
        /// <param name="qualifiedName">The qualified name of the associated property within the owner element.</param>
        /// <param name="owner">The owner reference type workflow element.</param>
        /// <exception cref="ArgumentNullException">The parameters are null.</exception>
        /// <exception cref="ArgumentException">The string parameters are empty.</exception>
        public CsvFieldDefinitionCollection(string qualifiedName, FileDefinition owner)
            : base(qualifiedName, owner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CsvFieldDefinitionCollection"/> class and initializes all serialized data.
        /// </summary>
        /// <param name="info">Contains all the data needed to serialize the collection.</param>
        /// <param name="context">The source of the serialized raw data.</param>
        CsvFieldDefinitionCollection(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
