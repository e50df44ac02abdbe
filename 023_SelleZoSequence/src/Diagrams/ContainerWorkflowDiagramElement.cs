namespace SelleZo.Sequence.Diagrams
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// The shape of a container on a diagram; the container's own flow is drawn on the diagram
    /// it refers to.
    /// </summary>
    [Serializable]
    public sealed class ContainerWorkflowDiagramElement : WorkflowDiagramElement
    {
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Container; }
        }

        [Browsable(false)]
        public WorkflowDiagramReference DiagramRef
        {
            get { return this.GetOrCreate<WorkflowDiagramReference>("Diagram"); }
        }

        protected override void OnSetParent()
        {
            base.OnSetParent();
            this.Diagram?.RegisterContainer(this);
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            this.Diagram?.UnregisterContainer(this);
        }
    }
}
