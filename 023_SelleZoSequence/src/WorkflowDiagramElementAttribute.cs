using System;

namespace SelleZo.Sequence
{
    /// <summary>
    /// How an activity type is drawn: default color, size and shape style.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class WorkflowDiagramElementAttribute : Attribute
    {
        public WorkflowDiagramElementAttribute(int color, int width, int height, string styleName, bool resizable)
            : this(color, width, height, styleName, null, resizable)
        {
        }

        public WorkflowDiagramElementAttribute(int color, int width, int height, string styleName, string overlayName, bool resizable)
        {
            OverlayName = overlayName;
            Color = color;
            Width = width;
            Height = height;
            StyleName = styleName;
            Resizable = resizable;
        }

        /// <summary>
        /// An element with an overlay image: its alignment, offset (x, y) and size (width, height)
        /// on the element (the diagram resources place the overlay with them).
        /// </summary>
        public WorkflowDiagramElementAttribute(int color, int width, int height, string styleName, bool resizable,
            SelleZo.Sequence.ComponentModel.ImageHorizontalAlignment imageHorizontalAlignment,
            SelleZo.Sequence.ComponentModel.ImageVerticalAlignment imageVerticalAlignment,
            int imageOffsetX, int imageOffsetY, int imageWidth, int imageHeight, string overlayName)
            : this(color, width, height, styleName, overlayName, resizable)
        {
            ImageHorizontalAlignment = imageHorizontalAlignment;
            ImageVerticalAlignment = imageVerticalAlignment;
            ImageOffset = new System.Drawing.Point(imageOffsetX, imageOffsetY);
            ImageSize = new System.Drawing.Size(imageWidth, imageHeight);
        }

        public SelleZo.Sequence.ComponentModel.ImageHorizontalAlignment ImageHorizontalAlignment { get; private set; }

        public SelleZo.Sequence.ComponentModel.ImageVerticalAlignment ImageVerticalAlignment { get; private set; }

        public System.Drawing.Point ImageOffset { get; private set; }

        public System.Drawing.Size ImageSize { get; private set; }

        public int Color { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public string StyleName { get; private set; }

        public string OverlayName { get; private set; }

        public bool Resizable { get; private set; }

        /// <summary>
        /// Whether the element shows the activity's description on the diagram (the designer
        /// passes the description on only then).
        /// </summary>
        public bool DisplayDescription { get; set; }
    }
}
