namespace SelleZo.Sequence.Diagrams
{
    using System;

    /// <summary>
    /// A lane drawn behind the activities of a diagram, with a title.
    /// </summary>
    [Serializable]
    public sealed class SwimlaneWorkflowDiagramElement : WorkflowDiagramElement
    {
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Swimlane; }
        }

        public string Text
        {
            get { return this.Get<string>("Text"); }
            set { this.Set<string>("Text", value); }
        }
    }
}
