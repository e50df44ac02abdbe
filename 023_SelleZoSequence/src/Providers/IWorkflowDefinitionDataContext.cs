/*
 * Declares a disposable unit of work over workflow definitions: solutions, workflow spaces,
 * workflows, activities, links, forms, form fields, diagrams and diagram elements, plus type
 * catalogues. Entities travel as property bags. Add methods take a plain IPropertyBag and return
 * an IPersistedPropertyBag, and child collections are read by passing the parent's persisted bag.
 * Attach, Detach, Refresh and IsAttached manage which bags the context tracks. SaveChanges,
 * AcceptChanges and RejectChanges finish the unit of work.
 */
using System;
using System.Collections.Generic;

using SelleZo.Sequence.Internal;

namespace SelleZo.Sequence.Providers
{
    internal interface IWorkflowDefinitionDataContext : IDisposable
    {
        /// <summary>
        /// The four type catalogues are read-only here; no add, update or delete members exist for
        /// them.
        /// </summary>
        IEnumerable<IPersistedPropertyBag> GetSolutionTypes();

        IEnumerable<IPersistedPropertyBag> GetActivityTypes();

        IEnumerable<IPersistedPropertyBag> GetFormFieldTypes();

        IEnumerable<IPersistedPropertyBag> GetWorkflowExtensionTypes();

        //Attach, Detach and Refresh methods allow centralizing entity state manipulation
        //over WorkflowDefinitionDataContext and DataProvider modules.

        bool IsAttached(IPersistedPropertyBag bag);

        void Attach(IPersistedPropertyBag bag);

        void Detach(IPersistedPropertyBag bag);

        void Refresh(IPersistedPropertyBag bag);

        /// <summary>
        /// Global workflow definitions can only be read and updated; no add or delete exists for
        /// them.
        /// </summary>
        IEnumerable<IPersistedPropertyBag> GetGlobalWorkflowDefinitions();

        void UpdateGlobalWorkflowDefinition(IPersistedPropertyBag solution);

        IEnumerable<IPersistedPropertyBag> GetSolutions();

        IPersistedPropertyBag GetSolution(Guid solutionId);

        IPersistedPropertyBag AddSolution(IPropertyBag solution);

        void UpdateSolution(IPersistedPropertyBag solution);

        /// <summary>
        /// Deletes take only the Guid, while updates take the persisted bag.
        /// </summary>
        void DeleteSolution(Guid solutionId);

        IEnumerable<IPersistedPropertyBag> GetWorkflowSpaces();

        IPersistedPropertyBag GetWorkflowSpace(Guid workflowSpaceId);

        IPersistedPropertyBag AddWorkflowSpace(IPropertyBag workflowSpace);

        void UpdateWorkflowSpace(IPersistedPropertyBag workflowSpace);

        void DeleteWorkflowSpace(Guid workflowSpaceId);

        /// <summary>
        /// Reads of children take the parent's persisted bag, while adds take the parent's Guid.
        /// </summary>
        IEnumerable<IPersistedPropertyBag> GetWorkflows(IPersistedPropertyBag workflowSpace);

        IPersistedPropertyBag AddWorkflow(Guid workflowSpaceId, IPropertyBag workflow);

        void UpdateWorkflow(IPersistedPropertyBag workflow);

        void DeleteWorkflow(Guid workflowId);

        IEnumerable<IPersistedPropertyBag> GetActivities(IPersistedPropertyBag workflow);

        IPersistedPropertyBag AddActivity(Guid workflowId, IPropertyBag activity);

        void UpdateActivity(IPersistedPropertyBag activity);

        void DeleteActivity(Guid activityId);

        IEnumerable<IPersistedPropertyBag> GetLinks(IPersistedPropertyBag workflow);

        IPersistedPropertyBag AddLink(Guid workflowId, IPropertyBag link);

        void UpdateLink(IPersistedPropertyBag link);

        void DeleteLink(Guid linkId);

        IEnumerable<IPersistedPropertyBag> GetStandaloneForms();

        IPersistedPropertyBag GetStandaloneForm(Guid formId);

        IEnumerable<IPersistedPropertyBag> GetForms(IPersistedPropertyBag workflow);

        /// <summary>
        /// Forms exist in two kinds: standalone forms added with no parent, and workflow forms
        /// added under a workflow Guid.
        /// </summary>
        IPersistedPropertyBag AddStandaloneForm(IPropertyBag form);

        IPersistedPropertyBag AddForm(Guid workflowId, IPropertyBag form);

        void UpdateForm(IPersistedPropertyBag form);

        void DeleteForm(Guid formId);

        IEnumerable<IPersistedPropertyBag> GetFormFields(IPersistedPropertyBag form);

        IPersistedPropertyBag AddFormField(Guid formId, IPropertyBag formField);

        void UpdateFormField(IPersistedPropertyBag formField);

        void DeleteFormField(Guid formFieldId);

        IEnumerable<IPersistedPropertyBag> GetWorkflowDiagrams(IPersistedPropertyBag workflow);

        IPersistedPropertyBag AddWorkflowDiagram(Guid workflowId, IPropertyBag form);

        void UpdateWorkflowDiagram(IPersistedPropertyBag diagram);

        void DeleteWorkflowDiagram(Guid diagramId);

        /// <summary>
        /// Diagram elements sit one level below diagrams, which in turn belong to a workflow.
        /// </summary>
        IEnumerable<IPersistedPropertyBag> GetWorkflowDiagramElements(IPersistedPropertyBag diagram);

        IPersistedPropertyBag AddWorkflowDiagramElement(Guid diagramId, IPropertyBag element);

        void UpdateWorkflowDiagramElement(IPersistedPropertyBag element);

        void DeleteWorkflowDiagramElement(Guid elementId);

        /// <summary>
        /// Closes out changes on the context, alongside accepting or rejecting tracked state.
        /// </summary>
        void SaveChanges();

        void AcceptChanges();

        void RejectChanges();
    }
}
