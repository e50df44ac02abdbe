namespace SelleZo.Sequence.ComponentModel
{
    /// <summary>
    /// Represents the options available for submit changes operation.
    /// </summary>
    public class ComponentSubmitChangesOptions
    {
        /// <summary>
        /// Gets or sets timeout of the operation.
        /// </summary>
        public int Timeout { get; set; }

        /// <summary>
        /// Gets or sets value of whether to apply definition changes.
        /// </summary>
        public bool ApplyDefinitionChanges { get; set; }

        /// <summary>
        /// Gets or sets value of whether to apply data table changes.
        /// </summary>
        public bool ApplyDataTableChanges { get; set; }
    }
}
