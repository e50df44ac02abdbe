/*
 * Draws a design-time placeholder for tile controls as one HTML div, sized by the tile's shape and
 * coloured by its BackColor, with the tile's type name and ID as its text. The designer asks for a
 * preview control and allows resizing; GetDesignTimeHtml is the only method that builds output.
 */
namespace SelleZo.Rad.Web.Design
{
    using SelleZo.Rad.Web.UI;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Drawing.Design;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.Design;
    using System.Web.UI.WebControls;
    using System.Windows.Forms;

    public class RadBaseTileDesigner : ControlDesigner
    {
        public override void Initialize(IComponent component)
        {
            base.Initialize(component);
        }

        protected override bool UsePreviewControl
        {
            get
            {
                return true;
            }
        }

        public override bool AllowResize
        {
            get
            {
                return true;
            }
        }

        public override string GetDesignTimeHtml()
        {
            RadBaseTile Tile = this.Component as RadBaseTile;

            // Small tiles are 150px wide and every other shape is 310px wide; the height is 150px
            // for all shapes.
            var width = Tile.Shape == TileShape.Small ? "150px" : "310px";
            var height = "150px";

            var backColor = "buttonface";


            // An empty BackColor keeps the "buttonface" default.
            if (Tile.BackColor != Color.Empty)
            {
                if (!Tile.BackColor.IsKnownColor)
                {
                    // Colours that are not known colours are written as lowercase hex, for example
                    // R=255, G=128, B=0 gives "#ff8000"; the alpha channel is dropped.
                    backColor = String.Format("#{0:x2}{1:x2}{2:x2}", Tile.BackColor.R, Tile.BackColor.G, Tile.BackColor.B);                    
                }
                else
                {
                    backColor = Tile.BackColor.Name;
                }
            }

            var styleFormat = "<div style=\"position: relative;float: left;margin: 0 6px 6px 0;font:messagebox;color:buttontext;border: solid 1px;border-top-color:buttonhighlight;border-left-color:buttonhighlight;border-bottom-color:buttonshadow;border-right-color:buttonshadow;background-color:{2};width:{0};height:{1};\"><span style=\"font-weight:bold\">{3}</span> - {4}</div>";

            // Placeholders: 0 is width, 1 is height, 2 is background, 3 is the runtime type name
            // and 4 is the control ID.
            return (String.Format(CultureInfo.InvariantCulture, styleFormat, width, height, backColor, Tile.GetType().Name, Tile.ID));
        }
    }
}
