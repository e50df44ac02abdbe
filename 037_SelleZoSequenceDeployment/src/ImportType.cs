namespace SelleZo.Sequence.Deployment
{
    /// <summary>
    /// The numeric values follow declaration order, so new members belong at the end if values are
    /// stored or sent.
    /// </summary>
    public enum ImportType
    {
        /// <summary>
        /// Import
        /// </summary>
        Import,

        /// <summary>
        /// Restore from
        /// </summary>
        RestoreFrom,

        /// <summary>
        /// ImportAsDuplicatedWorkflow
        /// </summary>
        ImportAsDuplicatedWorkflow
    }
}
