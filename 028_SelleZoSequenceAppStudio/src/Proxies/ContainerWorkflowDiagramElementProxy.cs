using SelleZo.Sequence.Definitions.DesignTime;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// Represents a workflow container element.
    /// </summary>
    public class ContainerWorkflowDiagramElementProxy : WorkflowDiagramElementProxy
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="diagramElement">The diagram element.</param>
        public ContainerWorkflowDiagramElementProxy(global::SelleZo.Sequence.Diagrams.ContainerWorkflowDiagramElement diagramElement)
            : base(diagramElement.PointX, diagramElement.PointY, diagramElement.Width, diagramElement.Height, diagramElement.StyleName,
                  diagramElement.Color)
        {
            this.OverlayName = diagramElement.OverlayName;
            // Unlike the other shapes, the container id is not upper-cased, so it is sent in
            // lower-case "D" form.
            this.Id = diagramElement.Id.ToString("D");
            this.Text = diagramElement.Name;
            // DiagramId stays null when there is no reference or the reference points to
            // Guid.Empty.
            if (diagramElement.DiagramRef != null && diagramElement.DiagramRef.ToId != System.Guid.Empty)
            {
                this.DiagramId = diagramElement.DiagramRef.ToId.ToString("D");
            }
        }

        /// <summary>
        /// Gets the type of the diagram element; <see cref="WorkflowDiagramElementType.Container"/>.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Container; }
        }

        /// <summary>
        /// Gets or sets the type identifier. In this case will always return the container type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public override string TypeId { get { return "00000000-0000-0000-0000-000000000601"; } set { } }

        /// <summary>
        /// Gets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text { get; internal set; }

        /// <summary>
        /// Gets the diagram identifier.
        /// </summary>
        /// <value>
        /// The diagram identifier.
        /// </value>
        public string DiagramId { get; internal set; }

        public string OverlayName { get; private set; }
    }
}
