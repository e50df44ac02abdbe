/*
 * Palette node labelled "Data Fields" that reports it creates no columns.
 */
namespace SelleZo.Rad.Web.Design
{
	internal class DataSourceNode : AvailableColumnNode
	{
		public DataSourceNode() : base("Data Fields", 0)
		{
		}

		public override bool IsColumnCreator
		{
			get
			{
				return false;
			}
		}
	}
}
