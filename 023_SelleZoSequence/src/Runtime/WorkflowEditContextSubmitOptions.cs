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
        IgnoreValidationErrors = 0x10,
        /// <summary>
        /// The designer's message wizard submits the definition without waiting for work done in
        /// the background; the core submits in line, so this is DefinitionOnly.
        /// </summary>
        NoAsyncWait = DefinitionOnly,
        /// <summary>
        /// The designer's new-version page: SendUpdates submits everything, like All; GenerateSources
        /// asks for the sources to be made again, which the submit does not do here.
        /// </summary>
        SendUpdates = All,
        GenerateSources = 0x20,
        /// <summary>
        /// The designer's diagram update manager submits with MapDiagrams | Merge: the definition, with
        /// its diagrams, merged into the stored one; the core's submit writes the whole edited
        /// definition, so both ask for DefinitionOnly.
        /// </summary>
        MapDiagrams = DefinitionOnly,
        Merge = DefinitionOnly,
        /// <summary>
        /// The e-mail activity's designer (071) submits with ElementChanged | Validate: the changed
        /// element's definition (DefinitionOnly), with the checks FullValidation asks for.
        /// </summary>
        ElementChanged = DefinitionOnly,
        Validate = FullValidation,
        /// <summary>
        /// The studio's pages (002): Default and Publish submit everything, Activity the definition only; NoUndo and
        /// SkipRevisionRefresh submit the definition, DiscardChangesOnFailure and SaveTransaction everything.
        /// </summary>
        Default = All,
        Publish = All,
        Activity = DefinitionOnly,
        NoUndo = DefinitionOnly,
        SkipRevisionRefresh = DefinitionOnly,
        DiscardChangesOnFailure = All,
        SaveTransaction = All,
        /// <summary>
        /// The data model and form designers (042): IgnoreValidation skips validation errors;
        /// IncludeDependingObjects and ResolveDependencies submit the definition, ApplyDataTableChanges
        /// the data tables; ValidateOutOfRootChildren asks for the consistency check.
        /// </summary>
        IgnoreValidation = IgnoreValidationErrors,
        IncludeDependingObjects = DefinitionOnly,
        ResolveDependencies = DefinitionOnly,
        ApplyDataTableChanges = DataTablesOnly,
        ValidateOutOfRootChildren = ConsistencyCheck
    }
}
