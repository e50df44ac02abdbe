/*
 * Holds an element's position and size as four integer properties.
 */
using System.Xml.Serialization;

namespace SelleZo.Sequence.AppStudio
{
    public class DiagramElementGeometry
    {
        public int PointX { get; set; }
        public int PointY { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
}
