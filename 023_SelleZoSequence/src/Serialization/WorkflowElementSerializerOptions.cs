using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Serialization
{
    /// <summary>
    /// Specifies serialization options for the <see cref="XmlWorkflowElementSerializer"/>.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    public sealed class WorkflowElementSerializerOptions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowElementSerializerOptions"/> class.
        /// </summary>
        public WorkflowElementSerializerOptions()
        { }

        /// <summary>
        /// Specifies whether to exclude xml elements that represent objects that are persisted and not loaded during deserialization.
        /// </summary>
        /// <value><c>true</c> to exclude xml elements that represent objects that are marked to be persisted and not loaded during deserialization, <c>false</c> otherwise.</value>
        public bool ExcludePersistedObjects { get; set; }

        /// <summary>
        /// Specifies whether to exclude xml elements that represent objects that are not loaded in the workflow element collections being serialized.
        /// </summary>
        internal bool SkipNotLoadedItems { get; set; }

        /// <summary>
        /// Specifies whether to always include the properties type in the xml element that represents them.
        /// </summary>
        internal bool IncludePropertiesType { get; set; }
    }
}
