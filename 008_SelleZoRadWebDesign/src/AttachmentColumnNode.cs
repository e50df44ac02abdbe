/*
 * Designer palette entry that creates an attachment column item wrapping a fresh
 * GridAttachmentColumn.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class AttachmentColumnNode : AvailableColumnNode
    {
        public AttachmentColumnNode()
            : base("Attachment Column", GridItemTypes.AttachmentColumn)
        {
        }

        public override ColumnItem CreateColumn()
        {
            var column = new AttachmentColumnItem(new GridAttachmentColumn());

            // Loads the new column's default settings into the item before it is returned.
            column.LoadColumnInfo();

            return column;
        }
    }
}
