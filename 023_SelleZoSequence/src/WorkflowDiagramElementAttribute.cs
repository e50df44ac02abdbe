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

        public int Color { get; private set; }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public string StyleName { get; private set; }

        public string OverlayName { get; private set; }

        public bool Resizable { get; private set; }
    }
}
