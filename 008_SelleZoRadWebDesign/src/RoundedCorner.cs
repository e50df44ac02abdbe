/*
 * Builds a closed rounded-rectangle path from four corner arcs, clockwise from the top-left;
 * closing the figure draws the straight edges between them.
 */
using System.Drawing.Drawing2D;

namespace SelleZo.Rad.Web.Design
{
    // provides round corners drawing support
    internal static class RoundedCorner
    {
        /// <summary>
        /// w is the side of each arc's square box, so the corner radius is w/2; with x=0, y=0,
        /// w=10, width=100 and height=50, the boxes start at (0,0), (90,0), (90,40) and (0,40).
        /// </summary>
        public static System.Drawing.Drawing2D.GraphicsPath CreatePath(int x, int y, int w, int width, int height)
        {
            GraphicsPath gp = new GraphicsPath();
            gp.StartFigure();
            gp.AddArc(x, y, w, w, 180, 90);
            gp.AddArc(x + width - w, y, w, w, 270, 90);
            gp.AddArc(x + width - w, y + height - w, w, w, 0, 90);
            gp.AddArc(x, y + height - w, w, w, 90, 90);
            gp.CloseFigure();
            return gp;
        }
    }
}
