/*
 * Extension helpers over workflow diagrams: two Try methods follow a container element's
 * referenced diagram and report the target id of its start or end event activity, and three
 * methods copy the diagram's elements, filtered by element kind, into new lists.
 */
namespace SelleZo.Sequence.Diagrams
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Proiveds utilities methods for workflow digram elements.
    /// </summary>
    internal static class WorkflowDiagramElementExtensions
    {
        /// <summary>
        /// Returns false with Guid.Empty when the element, its reference, the referenced diagram,
        /// the start event link or that link's activity is null; otherwise it returns true and
        /// yields the link's ToId.
        /// </summary>
        internal static bool TryGetStartActivityId(this ContainerWorkflowDiagramElement diagramElement, out Guid activityId)
        {
            activityId = Guid.Empty;

            if (diagramElement != null 
                && diagramElement.DiagramRef != null 
                && diagramElement.DiagramRef.Diagram != null)
            {
                // The cast assumes the referenced diagram is a ContainerWorkflowDiagram; any other
                // diagram type throws InvalidCastException here.
                var diagram = (ContainerWorkflowDiagram)diagramElement.DiagramRef.Diagram;
                if (diagram.StartEventActivity != null && diagram.StartEventActivity.Activity != null)
                {
                    activityId = diagram.StartEventActivity.ToId;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same null checks as TryGetStartActivityId, but read from the end event link instead.
        /// </summary>
        internal static bool TryGetEndActivityId(this ContainerWorkflowDiagramElement diagramElement, out Guid activityId)
        {
            activityId = Guid.Empty;

            if (diagramElement != null
                && diagramElement.DiagramRef != null
                && diagramElement.DiagramRef.Diagram != null)
            {
                var diagram = (ContainerWorkflowDiagram)diagramElement.DiagramRef.Diagram;
                if (diagram.EndEventActivity != null && diagram.EndEventActivity.Activity != null)
                {
                    activityId = diagram.EndEventActivity.ToId;
                    return true;
                }
            }

            return false;
        }

        internal static IEnumerable<ContainerWorkflowDiagramElement> GetContainerWorkflowDiagramElements(this WorkflowDiagram workflowDiagram)
        {
            // ToList copies the matches now, so later additions to or removals from Elements do
            // not change the returned sequence.
            return workflowDiagram.Elements.OfType<ContainerWorkflowDiagramElement>().ToList();
        }

        internal static IEnumerable<ActivityWorkflowDiagramElement> GetActivityWorkflowDiagramElements(this WorkflowDiagram workflowDiagram)
        {
            return workflowDiagram.Elements.OfType<ActivityWorkflowDiagramElement>().ToList();
        }

        /// <summary>
        /// Gets simple workflow diagram elements from <paramref name="workflowDiagram"/>
        /// </summary>
        /// <param name="workflowDiagram"><see cref="WorkflowDiagram"/> instance.</param>
        /// <returns>Returns <see cref="IEnumerable{WorkflowDiagramElement}"/> of simple <see cref="WorkflowDiagramElement"/></returns>
        internal static IEnumerable<WorkflowDiagramElement> GetSimpleWorkflowDiagramElements(this WorkflowDiagram workflowDiagram)
        {
            // Keeps every element that is neither Activity nor Container, so labels, links and any
            // other kinds pass through.
            return workflowDiagram.Elements.Where(el => el.Type != WorkflowDiagramElementType.Activity && el.Type != WorkflowDiagramElementType.Container).ToList();
        }
    }
}
