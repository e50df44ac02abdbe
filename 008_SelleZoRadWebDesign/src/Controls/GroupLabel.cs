using System.Drawing;
using System.Windows.Forms;

namespace SelleZo.Rad.Web.Design
{
    /// <summary>
    /// A label that heads a group of fields in the design dialogs: its text followed by a line to
    /// the label's right edge.
    /// </summary>
    public class GroupLabel : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Size textSize = TextRenderer.MeasureText(e.Graphics, Text, Font);
            int y = textSize.Height / 2;
            int x = textSize.Width + 4;
            if (x < Width)
            {
                e.Graphics.DrawLine(SystemPens.ControlDark, x, y, Width - 1, y);
                e.Graphics.DrawLine(SystemPens.ControlLightLight, x, y + 1, Width - 1, y + 1);
            }
        }
    }
}
