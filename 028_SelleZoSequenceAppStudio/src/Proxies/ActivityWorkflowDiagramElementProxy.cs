using System;
using SelleZo.Sequence.Definitions.DesignTime;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.AppStudio.Proxies
{
    /// <summary>
    ///     Represents an workflow activity. It could be from type
    ///     <see cref="Definitions.DesignTime.ActivityType.Connector" />
    ///     or others.
    /// </summary>
    public class ActivityWorkflowDiagramElementProxy : WorkflowDiagramElementProxy
    {
        /// <summary>
        /// The parameterless constructor leaves Id, TypeId, the style fields and HtmlColor null,
        /// and the image alignment strings null.
        /// </summary>
        public ActivityWorkflowDiagramElementProxy() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityWorkflowDiagramElementProxy" /> class.
        /// </summary>
        /// <param name="diagramElement">The diagram element.</param>
        /// <param name="activityType">Type of the activity.</param>
        /// <param name="imagePath">The image path.</param>
        public ActivityWorkflowDiagramElementProxy(global::SelleZo.Sequence.Diagrams.ActivityWorkflowDiagramElement diagramElement, Type activityType, string imagePath)
            : base(diagramElement.PointX, diagramElement.PointY, diagramElement.Width, diagramElement.Height, diagramElement.StyleName,
                  diagramElement.Color)
        {
            // Ids are sent in upper-case "D" form, for example "0F8FA2C1-...", which matches
            // comments, labels and swimlanes but not containers.
            this.Id = diagramElement.ActivityRef.Activity.Id.ToString("D").ToUpper();
            // The type id comes from the activity itself; the activityType parameter is not used
            // here.
            this.TypeId = WfUtil.GetActivityTypeId(diagramElement.ActivityRef.Activity).ToString();
            this.Name = diagramElement.ActivityRef.Activity.Name;
            this.ImagePath = imagePath;
            this.OverlayName = diagramElement.OverlayName;
            // Enum names are lower-cased for the client, so a value named Center is sent as
            // "center".
            this.ImageHorizontalAlignment = diagramElement.ImageHorizontalAlignment.ToString().ToLower();
            this.ImageVerticalAlignment = diagramElement.ImageVerticalAlignment.ToString().ToLower();
            this.ImageOffset = diagramElement.ImageOffset;
            this.ImageSize = diagramElement.ImageSize;
            this.DisplayDescription = diagramElement.DisplayDescription;
        }

        /// <summary>
        ///     Gets the type of the diagram element; <see cref="WorkflowDiagramElementType" />.
        /// </summary>
        /// <value>
        ///     The type.
        /// </value>
        public override WorkflowDiagramElementType Type
        {
            get { return WorkflowDiagramElementType.Activity; }
        }

        /// <summary>
        ///     Gets or sets the type identifier.
        /// </summary>
        /// <value>
        ///     The type identifier.
        /// </value>
        public override string TypeId { get; set; }

        /// <summary>
        ///     Gets or sets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        ///     Gets or sets the image path.
        /// </summary>
        /// <value>
        ///     The image path.
        /// </value>
        public string ImagePath { get; set; }
        /// <summary>
        /// Gets the name of the icon overlay.
        /// </summary>
        /// <value>
        /// The name of the icon overlay.
        /// </value>
        public string OverlayName { get; private set; }

        /// <summary>
        /// Gets the horizontal alignment of the image.
        /// </summary>
        /// <value>
        /// The horizontal alignment in lower case.
        /// </value>
        public string ImageHorizontalAlignment { get; private set; }

        /// <summary>
        /// Gets the vertical alignment of the image.
        /// </summary>
        /// <value>
        /// The vertical alignment in lower case.
        /// </value>
        public string ImageVerticalAlignment { get; private set; }

        /// <summary>
        /// Gets the Point for the offset of the image.
        /// </summary>
        /// <value>
        /// The imageOffset.
        /// </value>
        public System.Drawing.Point ImageOffset { get; private set; }

        /// <summary>
        /// Gets the Size of the image.
        /// </summary>
        /// <value>
        /// The imageSize.
        /// </value>
        public System.Drawing.Size ImageSize { get; private set; }

        /// <summary>
        /// Gets a value indicating whether to display the description.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [display description]; otherwise, <c>false</c>.
        /// </value>
        public bool DisplayDescription { get; private set; }
    }
}
