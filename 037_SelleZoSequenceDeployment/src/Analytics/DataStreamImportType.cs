namespace SelleZo.Sequence.Deployment.Analytics
{
    /// <summary>
    /// Data streams have no duplicate import mode, unlike workflow ImportType.
    /// </summary>
    public enum DataStreamImportType
    {
        /// <summary>
        /// Import
        /// </summary>
        Import,

        /// <summary>
        /// Restore from
        /// </summary>
        RestoreFrom,

        // Read by DataStreamDeploymentService's import-mode check: an existing data stream is kept.
        IgnoreIfExists
    }
}
