using System.Drawing;
using SelleZo.Sequence.Definitions.DesignTime;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    /// Represents a workflow swimlane element.
    /// </summary>
    public class SwimlaneWorkflowDiagramElementProxy : WorkflowDiagramElementProxy
    {
        public SwimlaneWorkflowDiagramElementProxy() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="SwimlaneWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="diagramElement">The diagram element.</param>
        public SwimlaneWorkflowDiagramElementProxy(global::SelleZo.Sequence.Diagrams.SwimlaneWorkflowDiagramElement diagramElement)
            : base(diagramElement.PointX, diagramElement.PointY, diagramElement.Width, diagramElement.Height, diagramElement.StyleName,
                  diagramElement.Color)
        {
            // Only the id and text are copied; the Color property below is not set from the
            // element, though the base HtmlColor is.
            this.Id = diagramElement.Id.ToString("D").ToUpper();
            this.Text = diagramElement.Text;
        }

        /// <summary>
        /// Gets the type of the diagram element; <see cref="Swimlane"/>.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Swimlane; }
        }

        /// <summary>
        /// Gets or sets the swimlane type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public override string TypeId { get { return "00000000-0000-0000-0000-000000000301"; } set { } }

        /// <summary>
        /// The text of the swimlane.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
        public string Text { get; set; }

        /// <summary>
        /// Gets or sets the color of the swimlane.
        /// </summary>
        /// <value>
        /// The color of the element.
        /// </value>
        /// <remarks>Only used in workflow diagrams version 1</remarks>
        public Color Color { get; set; }
    }
}
