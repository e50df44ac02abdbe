// The deployment serializer maps four diagram element types of older packages to the current ones
// (ActivityWorkflowDiagramElement, CommentWorkflowDiagramElement, ...). These names stand for
// the older types so that the map compiles. Nothing creates them.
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
