/*
 * Creates the edit command column item for the designer's list, with captions Edit, Update and
 * Cancel, and loads them into the item's fields before returning it.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class EditCommandNode : AvailableColumnNode
	{
		public EditCommandNode() : base("Edit, Update, Cancel", GridColumnType.EditCommandColumn)
		{		
		}

		public override ColumnItem CreateColumn()
		{
			EditCommandColumnItem col = new EditCommandColumnItem(new GridEditCommandColumn()
				{ EditText= "Edit", UpdateText= "Update", CancelText= "Cancel"});
			col.LoadColumnInfo();

			return col;
		}
	}
}
