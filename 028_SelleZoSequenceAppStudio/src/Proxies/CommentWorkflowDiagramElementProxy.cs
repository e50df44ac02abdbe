using SelleZo.Sequence.Definitions.DesignTime;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// Represents a workflow comment.
    /// </summary>
    public class CommentWorkflowDiagramElementProxy : WorkflowDiagramElementProxy
    {
        public CommentWorkflowDiagramElementProxy() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="CommentWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="diagramElement">The diagram element.</param>
        public CommentWorkflowDiagramElementProxy(global::SelleZo.Sequence.Diagrams.CommentWorkflowDiagramElement diagramElement)
            : base(diagramElement.PointX, diagramElement.PointY, diagramElement.Width, diagramElement.Height, diagramElement.StyleName,
                  diagramElement.Color)
        {
            // The id is upper-cased like the other shapes so the client can compare ids as
            // written.
            this.Id = diagramElement.Id.ToString("D").ToUpper();
            this.Text = diagramElement.Text;
        }

        /// <summary>
        /// Gets the type of the diagram element; <see cref="Comment"/>.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Comment; }
        }

        /// <summary>
        /// Gets or sets the comment type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public override string TypeId { get { return "00000000-0000-0000-0000-000000000101"; } set { } }

        /// <summary>
        /// The text of the comment.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text { get; set; }
    }
}
