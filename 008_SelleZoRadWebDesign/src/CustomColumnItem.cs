/*
 * List entry for any GridColumn, marked templatable; its template column carries only the base
 * header text and image.
 */
using System.Web.UI;
using SelleZo.Rad.Web.UI;

namespace SelleZo.Rad.Web.Design
{
	internal class CustomColumnItem : ColumnItem
	{
        public CustomColumnItem(GridColumn runtimeColumn) : base(runtimeColumn, 3)
		{
		}

		public override bool CanBeTempletized
		{
			get
			{
				return true;
			}
		}
	}
}
