/*
 * Holds, as compile-time string constants, the names that bind the entity classes to the Entity
 * Framework model: the client provider, the connection string, the model namespace and container,
 * and the names of entity sets, entity types, association roles and relationships. Qualified and
 * full names join WorkflowEntitiesNamespace, a dot and a short name, so they follow any change to
 * the namespace. Entities.cs writes these same strings as literals in its attributes and
 * relationship calls rather than using the constants, so both places have to agree.
 */
namespace SelleZo.Sequence.Data
{
  internal static class Edm
  {
    #region Constants

    /// <summary>
    /// Invariant name of the Entity Framework's EntityClient ADO.NET provider, the provider that
    /// runs Entity SQL against the conceptual model rather than against a store.
    /// </summary>
    internal const string EntityDataProviderName = "System.Data.EntityClient";
    internal const string WorkflowEntitiesName = "WorkflowDataModel";
    /// <summary>
    /// The name= form makes the Entity Framework take the connection string stored under the key
    /// WorkflowEntities in the application configuration, instead of parsing this text as
    /// connection keywords.
    /// </summary>
    internal const string WorkflowEntitiesConnectionString = "name=WorkflowEntities";
    /// <summary>
    /// Must equal the NamespaceName given in each EdmEntityType and
    /// EdmRelationshipNavigationProperty attribute in Entities.cs, since the model matches classes
    /// to types by namespace and name.
    /// </summary>
    internal const string WorkflowEntitiesNamespace = "SelleZo.Sequence.Data.Entities";
    /// <summary>
    /// Same text as the key after name= in the connection string above.
    /// </summary>
    internal const string WorkflowEntitiesContainerName = "WorkflowEntities";

    /// <summary>
    /// Entity set names for the sets inside the WorkflowEntities container. Only the sets from
    /// WorkflowSpaces on get a namespace-qualified form below; the type catalogs, Solutions and
    /// GlobalWorkflowDefinitions have none.
    /// </summary>
    internal const string SolutionTypeEntitySetName = "SolutionTypes";
    internal const string ActivityTypeEntitySetName = "ActivityTypes";
    internal const string FormFieldTypeEntitySetName = "FormFieldTypes";
    internal const string WorkflowExtensionTypeSetName = "WorkflowExtensionTypes";
    internal const string GlobalWorkflowDefinitionEntitySetName = "GlobalWorkflowDefinitions";
    internal const string SolutionEntitySetName = "Solutions";
    internal const string WorkflowSpaceEntitySetName = "WorkflowSpaces";
    internal const string WorkflowEntitySetName = "Workflows";
    internal const string ActivityEntitySetName = "Activities";
    internal const string LinkEntitySetName = "Links";
    internal const string FormEntitySetName = "Forms";
    internal const string FormFieldEntitySetName = "FormFields";
    internal const string WorkflowDiagramEntitySetName = "WorkflowDiagrams";
    internal const string WorkflowDiagramElementEntitySetName = "WorkflowDiagramElements";

    /// <summary>
    /// The qualified names join the namespace and the set name with a dot. For example,
    /// WorkflowSpaces becomes "SelleZo.Sequence.Data.Entities.WorkflowSpaces". Renaming
    /// WorkflowEntitiesNamespace changes every qualified name built from it.
    /// </summary>
    internal const string WorkflowSpaceQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + WorkflowSpaceEntitySetName;
    internal const string WorkflowQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + WorkflowEntitySetName;
    internal const string ActivityQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + ActivityEntitySetName;
    internal const string LinkQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + LinkEntitySetName;
    internal const string FormQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + FormEntitySetName;
    internal const string FormFieldQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + FormFieldEntitySetName;
    internal const string WorkflowDiagramQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + WorkflowDiagramEntitySetName;
    internal const string WorkflowDiagramElementQualifiedEntitySetName = WorkflowEntitiesNamespace + "." + WorkflowDiagramElementEntitySetName;

    /// <summary>
    /// Entity type names equal the Name in each class's EdmEntityType attribute; for example
    /// WorkflowEntityType is "WorkflowData", the class WorkflowData. The four catalog types listed
    /// first have no Data suffix.
    /// </summary>
    internal const string ActivityTypeEntityType = "ActivityType";
    internal const string FormFieldTypeEntityType = "FormFieldType";
    internal const string SolutionTypeEntityType = "SolutionType";
    internal const string WorkflowExtensionTypeEntityType = "WorkflowExtensionType";
    internal const string GlobalWorkflowDefinitionEntityType = "GlobalWorkflowDefinitionData";
    internal const string SolutionEntityType = "SolutionData";
    internal const string WorkflowSpaceEntityType = "WorkflowSpaceData";
    /// <summary>
    /// A role name names one end of an association, and each role name here has the same text as
    /// the entity set of its type. WorkflowData.WorkflowSpace, for example, asks the
    /// WorkflowSpaceWorkflows relationship for its "WorkflowSpaces" end.
    /// </summary>
    internal const string WorkflowSpaceRoleName = "WorkflowSpaces";
    internal const string WorkflowEntityType = "WorkflowData";
    internal const string WorkflowRoleName = "Workflows";
    internal const string ActivityEntityType = "ActivityData";
    internal const string ActivityRoleName = "Activities";
    internal const string LinkEntityType = "LinkData";
    internal const string LinkRoleName = "Links";
    internal const string FormEntityType = "FormData";
    internal const string FormRoleName = "Forms";
    internal const string FormFieldEntityType = "FormFieldData";
    internal const string FormFieldRoleName = "FormFields";
    internal const string WorkflowDiagramEntityType = "WorkflowDiagramData";
    internal const string WorkflowDiagramRoleName = "WorkflowDiagrams";
    internal const string WorkflowDiagramElementEntityType = "WorkflowDiagramElementData";
    internal const string WorkflowDiagramElementRoleName = "WorkflowDiagramElements";

    /// <summary>
    /// A short name identifies the association in attributes. The full name adds the namespace
    /// prefix and is the form the relationship manager calls in Entities.cs use, for example
    /// "SelleZo.Sequence.Data.Entities.WorkflowSpaceWorkflows".
    /// </summary>
    internal const string WorkflowSpaceWorkflowsRelationshipName = "WorkflowSpaceWorkflows";
    internal const string WorkflowSpaceWorkflowsRelationshipFullName = WorkflowEntitiesNamespace + "." + WorkflowSpaceWorkflowsRelationshipName;
    /// <summary>
    /// Relates a workflow to its activities; WorkflowData.Activities reads it through the
    /// "Activities" role.
    /// </summary>
    internal const string WorkflowActivitiesRelationshipName = "WorkflowActivities";
    internal const string WorkflowActivitiesRelationshipFullName = WorkflowEntitiesNamespace + "." + WorkflowActivitiesRelationshipName;
    internal const string WorkflowLinksRelationshipName = "WorkflowLinks";
    internal const string WorkflowLinksRelationshipFullName = WorkflowEntitiesNamespace + "." + WorkflowLinksRelationshipName;
    internal const string WorkflowFormsRelationshipName = "WorkflowForms";
    internal const string WorkflowFormsRelationshipFullName = WorkflowEntitiesNamespace + "." + WorkflowFormsRelationshipName;
    internal const string FormFormFieldsRelationshipName = "FormFormFields";
    internal const string FormFormFieldsRelationshipFullName = WorkflowEntitiesNamespace + "." + FormFormFieldsRelationshipName;
    internal const string WorkflowWorkflowDiagramsRelationshipName = "WorkflowWorkflowDiagrams";
    internal const string WorkflowWorkflowDiagramsRelationshipFullName = WorkflowEntitiesNamespace + "." + WorkflowWorkflowDiagramsRelationshipName;
    /// <summary>
    /// Relates a diagram to its elements; WorkflowDiagramData and WorkflowDiagramElementData
    /// navigate it from opposite ends, through the roles "WorkflowDiagramElements" and
    /// "WorkflowDiagrams".
    /// </summary>
    internal const string WorkflowDiagramWorkflowDiagramElementsRelationshipName = "WorkflowDiagramWorkflowDiagramElements";
    internal const string WorkflowDiagramWorkflowDiagramElementsRelationshipFullName = WorkflowEntitiesNamespace + "." + WorkflowDiagramWorkflowDiagramElementsRelationshipName;

    #endregion
  }
}
