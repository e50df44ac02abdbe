namespace SelleZo.Sequence.Deployment.Solutions
{
    /// <summary>
    /// The numeric values follow declaration order, so new members belong at the end if values are
    /// stored.
    /// </summary>
    public enum SolutionImportType
    {
        /// <summary>
        /// Import
        /// </summary>
        Import,

        /// <summary>
        /// Restore from
        /// </summary>
        RestoreFrom
    }
}
