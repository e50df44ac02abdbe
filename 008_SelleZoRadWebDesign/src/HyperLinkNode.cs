/*
 * Palette node for hyperlink columns. CreateColumn wraps a new GridHyperLinkColumn in an item and
 * sets its Text to the node's text, which is "HyperLink" unless another text is given. It then
 * loads the column info.
 */
using System.Windows.Forms;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class HyperLinkNode : AvailableColumnNode
    {
        private string hyperLinkText;

        public HyperLinkNode() : this("HyperLink")
        {
        }

        public HyperLinkNode( string hyperLinkText )
            : base("HyperLink Column", 8)
        {
            this.hyperLinkText = hyperLinkText;
        }

        public override ColumnItem CreateColumn()
        {
            HyperLinkColumnItem column = new HyperLinkColumnItem(new GridHyperLinkColumn())
            {
                Text = hyperLinkText
            };

            column.LoadColumnInfo();
            return column;
        }
    }
}
