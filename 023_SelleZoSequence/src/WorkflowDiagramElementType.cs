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
        Link
    }
}
