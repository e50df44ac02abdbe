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
        All = DefinitionOnly | DataTablesOnly
    }
}
