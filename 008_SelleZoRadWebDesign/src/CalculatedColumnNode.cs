/*
 * Palette entry labelled "Calculated Column" that creates a calculated column item around a new
 * GridCalculatedColumn and loads its settings.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class CalculatedColumnNode : AvailableColumnNode
	{
		public CalculatedColumnNode() : base("Calculated Column", 12)
		{
		}

		public override ColumnItem CreateColumn()
		{
			CalculatedColumnItem calculatedColumnItem = new CalculatedColumnItem(new GridCalculatedColumn());
			calculatedColumnItem.LoadColumnInfo();
			return calculatedColumnItem;
		}
	}
}
