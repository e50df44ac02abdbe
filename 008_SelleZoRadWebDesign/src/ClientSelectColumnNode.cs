/*
 * Palette entry that wraps a new GridClientSelectColumn in a client select item and loads its
 * common column settings into it.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class ClientSelectColumnNode : AvailableColumnNode
	{
		public ClientSelectColumnNode() : base("ClientSelect Column", 13)
		{
		}

		public override ColumnItem CreateColumn()
		{
			ClientSelectColumnItem clientSelectColumnItem = new ClientSelectColumnItem(new GridClientSelectColumn());
			clientSelectColumnItem.LoadColumnInfo();
			return clientSelectColumnItem;
		}
	}
}
