/*
 * Carries a diagram's id, its name and the id of the element that owns it, built from either a
 * workflow or a container element that references a diagram.
 */
using SelleZo.Sequence.Diagrams;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    public class WorkflowDiagramProxy
    {
        public WorkflowDiagramProxy(Workflow workflow)
        {
            this.DiagramId = workflow.Diagram.Id;
            this.Name = workflow.Name;
            this.ContainerElementId = workflow.Id;
        }

        public WorkflowDiagramProxy(ContainerWorkflowDiagramElement container)
        {
            this.DiagramId = container.DiagramRef.ToId;
            this.Name = container.Name;
            this.ContainerElementId = container.Id;
        }

        public System.Guid DiagramId { get; set; }

        public string Name { get; set; }

        public System.Guid ContainerElementId { get; set; }

        /// <summary>
        /// Neither constructor sets this, so callers fill it.
        /// </summary>
        public WorkflowDiagramProxy[] Path { get; set; }

    }
}
