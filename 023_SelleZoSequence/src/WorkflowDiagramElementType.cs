using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// Kind of a diagram shape, stored with it so the factory can rebuild the right class.
    /// </summary>
    [Serializable]
    public enum WorkflowDiagramElementType : byte
    {
        Activity,
        Comment,
        Swimlane,
        Label,
        Container,
        Link,
        // The designer (028) names a container shape so (its script's vertex type DiagramContainer is 4).
        DiagramContainer = Container
    }
}
