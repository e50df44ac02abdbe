/*
 * Declares internal loaders for workflow definitions. A workflow space or a workflow is fetched by
 * Guid. Each Load method takes a parent and a caller-supplied collection for its children: the
 * workflows of a space, the activities, links, forms and diagrams of a workflow, the fields of a
 * form, and the elements of a diagram.
 */
namespace SelleZo.Sequence.Runtime {
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Forms;

    internal interface IWorkflowDefinitionLoadService {
        WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId);
        Workflow GetWorkflow(Guid workflowId);

        void LoadWorkflows(WorkflowSpace workflowSpace, ICollection<Workflow> items);

        void LoadActivities(Workflow workflow, ICollection<Activity> items);

        void LoadLinks(Workflow workflow, ICollection<Link> items);

        void LoadForms(Workflow workflow, ICollection<Form> items);

        void LoadFormFields(Form form, ICollection<FormField> items);

        void LoadWorkflowDiagrams(Workflow workflow, ICollection<WorkflowDiagram> items);

        void LoadWorkflowDiagramElements(WorkflowDiagram workflowDiagram, ICollection<WorkflowDiagramElement> items);
    }
}
