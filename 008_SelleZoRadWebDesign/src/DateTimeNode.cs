/*
 * Palette entry labelled "DateTime Column" that creates a date/time item around a new
 * GridDateTimeColumn and loads its settings.
 */
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class DateTimeNode : AvailableColumnNode
	{
		public DateTimeNode() : base("DateTime Column", 9)
		{
		}

		public override ColumnItem CreateColumn()
		{
            DateTimeColumnItem dateTimeColumnItem = new DateTimeColumnItem(new GridDateTimeColumn());
			dateTimeColumnItem.LoadColumnInfo();
			return dateTimeColumnItem;
		}
	}
}
