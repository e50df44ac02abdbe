/*
 * Sets up the modal dialog that opens the dashboard entity data model wizard: 800 by 600 pixels,
 * centred, fixed size, no status bar or scrolling, and with postback cancelled.
 */
using System.Web.UI;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Analytics.Design
{
	public class DashboardEntityDataModelOpenWindowOptions : ShowModalDialogOptions
	{
		public DashboardEntityDataModelOpenWindowOptions(Control owner)
			: base(owner)
		{
			Url = "~/Web/UI/Analytics/DashboardEntityDataModelWizard.aspx";
			Width = System.Web.UI.WebControls.Unit.Pixel(800);
			Height = System.Web.UI.WebControls.Unit.Pixel(600);

			this.Center = true;
			this.ShowStatusBar = false;
			this.Scrollable = false;
			this.Resizable = false;
			this.CancelPostBack = true;
		}

		/// <summary>
		/// The wizard page uses this overload with its request query to read back the object it was
		/// opened with.
		/// </summary>
		public DashboardEntityDataModelOpenWindowOptions(Control owner, string query)
			: base(owner, query)
		{
			Url = "~/Web/UI/Analytics/DashboardEntityDataModelWizard.aspx";
			Width = System.Web.UI.WebControls.Unit.Pixel(800);
			Height = System.Web.UI.WebControls.Unit.Pixel(600);

			this.Center = true;
			this.ShowStatusBar = false;
			this.Scrollable = false;
			this.Resizable = false;
			this.CancelPostBack = true;
		}
	}
}
