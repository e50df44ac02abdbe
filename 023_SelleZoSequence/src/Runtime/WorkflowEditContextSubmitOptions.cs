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
        /// The deployment's names: Update submits everything, like All; the others ask for
        /// checks that the submit does not run here and so change nothing.
        /// </summary>
        Update = All,
        ConsistencyCheck = 0x4,
        FullValidation = 0x8,
        IgnoreValidationErrors = 0x10
    }
}
