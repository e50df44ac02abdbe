namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// Represents a workflow label.
    /// </summary>
    public class LabelWorkflowDiagramElementProxy : WorkflowDiagramElementProxy
    {
        public LabelWorkflowDiagramElementProxy() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="diagramElement">The diagram element.</param>
        public LabelWorkflowDiagramElementProxy(global::SelleZo.Sequence.Diagrams.LabelWorkflowDiagramElement diagramElement)
            : base(diagramElement.PointX, diagramElement.PointY, diagramElement.Width, diagramElement.Height, diagramElement.StyleName,
                  diagramElement.Color)
        {
            // The id is upper-cased "D" form like comments and swimlanes.
            this.Id = diagramElement.Id.ToString("D").ToUpper();
            this.Text = diagramElement.Text;
            this.ShowBorder = diagramElement.ShowBorder;
        }

        /// <summary>
        /// Gets the type of the diagram element; <see cref="Label"/>.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Label; }
        }

        /// <summary>
        /// Gets or sets the type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public override string TypeId { get { return "00000000-0000-0000-0000-000000000501"; } set { } }

        /// <summary>
        /// The text of the label.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the border is displayed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the border is displayed; otherwise, <c>false</c>.
        /// </value>
        public bool ShowBorder { get; set; }
    }
}
