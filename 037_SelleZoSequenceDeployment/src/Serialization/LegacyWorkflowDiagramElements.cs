// The deployment serializer maps four diagram element types of older packages to the current ones
// (ActivityWorkflowDiagramElement, CommentWorkflowDiagramElement, ...). No part holds the older types;
// these names stand for them so that the map compiles. Nothing creates them.
namespace SelleZo.Sequence.Diagrams
{
    internal sealed class WorkflowDiagramActivityElement
    {
    }

    internal sealed class WorkflowDiagramCommentElement
    {
    }

    internal sealed class WorkflowDiagramLabelElement
    {
    }

    internal sealed class WorkflowDiagramSwimlaneElement
    {
    }
}
