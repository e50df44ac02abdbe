/*
 * Builds a new workflow that already has a start activity, an end activity and one diagram. The
 * diagram holds one element for each of the two activities.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Diagrams;

namespace SelleZo.Sequence.Design.Utils
{
    internal static class WorkflowDesignUtil
    {
        internal static Workflow CreateWorkflow(string name, string alias, string description)
        {
            Workflow workflow = new Workflow() { Name = name, Alias = alias, Description = description };

            //Default Activities
            StartEventActivity startActivity = new StartEventActivity() { Name = "Start", Alias = "Start" };
            EndEventActivity endActivity = new EndEventActivity() { Name = "End", Alias = "End", Description = "Process end point" };

            //Diagram
            Diagrams.ActivityWorkflowDiagramElement startElement = new SelleZo.Sequence.Diagrams.ActivityWorkflowDiagramElement();
            Diagrams.ActivityWorkflowDiagramElement endElement = new SelleZo.Sequence.Diagrams.ActivityWorkflowDiagramElement();

            // Each diagram element points to its activity by Id. The elements therefore stay
            // linked to the Start and End activities even though they are created separately.
            startElement.ActivityRef.ToId = startActivity.Id;
            endElement.ActivityRef.ToId = endActivity.Id;

            //All default activities.
            workflow.Activities.Add(startActivity);
            workflow.Activities.Add(endActivity);

            //Add the first diagram.
            workflow.Diagrams.Add(new WorkflowDiagram());
            // The elements are added through workflow.Diagram once a WorkflowDiagram has been
            // added to workflow.Diagrams above.
            workflow.Diagram.Elements.AddActivityDiagramElement(startElement);
            workflow.Diagram.Elements.AddActivityDiagramElement(endElement);

            return workflow;
        }
    }
}
