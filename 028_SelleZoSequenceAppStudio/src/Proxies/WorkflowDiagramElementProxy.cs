using System.Drawing;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    ///     Contains the basic properties for an element of the workflow designer.
    /// </summary>
    public abstract class WorkflowDiagramElementProxy
    {
        /// <summary>
        /// The parameterless constructor leaves HtmlColor and StyleName null.
        /// </summary>
        public WorkflowDiagramElementProxy() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="pointX">The x-coordinate of the diagram element.</param>
        /// <param name="pointY">The y-coordinate of the diagram element.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        public WorkflowDiagramElementProxy(int pointX, int pointY, int width, int height)
            : this(pointX, pointY, width, height, string.Empty)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="pointX">The x-coordinate of the diagram element.</param>
        /// <param name="pointY">The y-coordinate of the diagram element.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="styleName">Name of the style.</param>
        public WorkflowDiagramElementProxy(int pointX, int pointY, int width, int height, string styleName)
        {
            // Without a color, HtmlColor stays null.
            this.PointX = pointX;
            this.PointY = pointY;
            this.Width = width;
            this.Height = height;
            this.StyleName = styleName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="pointX">The x-coordinate of the diagram element.</param>
        /// <param name="pointY">The y-coordinate of the diagram element.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="styleName">Name of the style.</param>
        /// <param name="color">The color of the diagram element.</param>
        public WorkflowDiagramElementProxy(int pointX, int pointY, int width, int height, string styleName, Color color)
        {
            this.PointX = pointX;
            this.PointY = pointY;
            this.Width = width;
            this.Height = height;
            this.StyleName = styleName;
            // ColorTranslator gives "#RRGGBB" for an ARGB color such as 255,0,128 ("#FF0080"), and
            // a name such as "Red" for a known color.
            this.HtmlColor = ColorTranslator.ToHtml(color);
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// Gets the type of the diagram element; <see cref="WorkflowDiagramElementType"/>.
        /// </summary>
        /// <value>
        /// The type.
        /// </value>
        public abstract WorkflowDiagramElementType Type { get; }

        /// <summary>
        /// Gets or sets the type identifier.
        /// </summary>
        /// <value>
        /// The type identifier.
        /// </value>
        public abstract string TypeId { get; set; }

        /// <summary>
        /// The x-coordinate of the diagram element.
        /// </summary>
        /// <value>
        /// The point x.
        /// </value>
        public int PointX { get; set; }

        /// <summary>
        /// The y-coordinate of the diagram element.
        /// </summary>
        /// <value>
        /// The point y.
        /// </value>
        public int PointY { get; set; }

        /// <summary>
        /// Gets or sets the width.
        /// </summary>
        /// <value>
        /// The width.
        /// </value>
        public int Width { get; set; }

        /// <summary>
        /// Gets or sets the height.
        /// </summary>
        /// <value>
        /// The height.
        /// </value>
        public int Height { get; set; }

        /// <summary>
        /// Gets or sets the HTML color.
        /// </summary>
        /// <value>
        /// The HTML color.
        /// </value>
        public string HtmlColor { get; set; }

        /// <summary>
        /// Gets or sets the name of the style.
        /// </summary>
        /// <value>
        /// The name of the style.
        /// </value>
        public string StyleName { get; set; }
    }
}
