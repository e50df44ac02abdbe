/*
 * Palette entry labelled "Masked Column" that creates a masked column item around a new
 * GridMaskedColumn and loads it.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class MaskedNode : AvailableColumnNode
	{
		public MaskedNode() : base("Masked Column", 10)
		{
		}

		public override ColumnItem CreateColumn()
		{
			MaskedColumnItem maskedColumnItem = new MaskedColumnItem(new GridMaskedColumn());
			maskedColumnItem.LoadColumnInfo();
			return maskedColumnItem;
		}
	}
}
