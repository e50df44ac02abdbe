/*
 * Palette entry labelled "DropDown Column", with its image taken from
 * GridColumnType.DropDownColumn, that creates and loads a drop-down column item.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
    internal class DropDownColumnNode : AvailableColumnNode
	{
		public DropDownColumnNode() : base("DropDown Column", GridColumnType.DropDownColumn)
		{
		}

		public override ColumnItem CreateColumn()
		{
            DropDownColumnItem dropDownColumnItem = new DropDownColumnItem(new GridDropDownColumn());
			dropDownColumnItem.LoadColumnInfo();
			return dropDownColumnItem;
		}
	}
}
