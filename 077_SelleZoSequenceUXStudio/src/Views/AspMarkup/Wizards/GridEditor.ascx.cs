/*
 * Code-behind for a tabbed grid editor; its load handler does nothing.
 */
namespace SelleZo.Sequence.UXStudio.Views.AspMarkup.Wizards
{
	using System;

	public partial class GridEditor : System.Web.UI.UserControl
	{
		protected void Page_Load(object sender, EventArgs e)
		{
		}
	}
}
