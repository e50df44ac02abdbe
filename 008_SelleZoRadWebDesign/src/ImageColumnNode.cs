/*
 * Palette node for image columns. CreateColumn wraps a new GridImageColumn in an ImageColumnItem
 * and loads its settings before returning it.
 */
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class ImageColumnNode : AvailableColumnNode
    {
        public ImageColumnNode() : base("Image Column", 15)
        {
        }

        public override ColumnItem CreateColumn()
        {
            ImageColumnItem column = new ImageColumnItem(new GridImageColumn());
            column.LoadColumnInfo();

            return column;
        }
    }
}
