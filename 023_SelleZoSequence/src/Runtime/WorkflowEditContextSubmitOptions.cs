namespace SelleZo.Sequence.Runtime
{
    using System;

    /// <summary>
    /// Defines range of submit options.
    /// </summary>
    [Flags]
    public enum WorkflowEditContextSubmitOptions
    {
        /// <summary>
        /// Submit workflow definition changes only.
        /// </summary>
        DefinitionOnly = 0x1,
        /// <summary>
        /// Submit workflow data tables only.
        /// </summary>
        DataTablesOnly = 0x2,
        /// <summary>
        /// Submit workflow definition and data tables changes.
        /// </summary>
        All = DefinitionOnly | DataTablesOnly,
        /// <summary>
        /// The deployment's checks: the submit does not run them here, so they change nothing.
        /// </summary>
        ConsistencyCheck = 0x4,
        FullValidation = 0x8,
        IgnoreValidationErrors = 0x10,
        /// <summary>
        /// The designer's new-version page: GenerateSources asks for the sources to be made again,
        /// which the submit does not do here.
        /// </summary>
        GenerateSources = 0x20,
    }
}
