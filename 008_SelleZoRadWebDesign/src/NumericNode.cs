/*
 * Palette entry labelled "Numeric Column" that creates a numeric column item around a new
 * GridNumericColumn and loads its settings.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class NumericNode : AvailableColumnNode
	{
		public NumericNode() : base("Numeric Column", 11)
		{
		}

		public override ColumnItem CreateColumn()
		{
			NumericColumnItem numericColumnItem = new NumericColumnItem(new GridNumericColumn());
			numericColumnItem.LoadColumnInfo();
			return numericColumnItem;
		}
	}
}
