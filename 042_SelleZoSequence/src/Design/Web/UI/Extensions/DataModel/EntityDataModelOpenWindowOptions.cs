/*
 * Preset popup options that open the data sources list wizard in a centered, 800 by 600 pixel
 * window that can scroll and resize but shows no toolbar, location, directories or status bar.
 */
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Extensions.DataModel
{
	public class EntityDataModelOpenWindowOptions : OpenWindowOptions
	{
		public EntityDataModelOpenWindowOptions(Control owner):base(owner)
		{
			this.Url = "~/Web/UI/Extensions/DataModel/DataSourcesListWizard.aspx";
			this.Width = Unit.Pixel(800);
			this.Height = Unit.Pixel(600);
			this.Center = true;
			this.ShowToolBar = false;
			this.ShowLocation = false;
			this.ShowDirectories = false;
			this.ShowStatusBar = false;
			this.Scrollable = true;
			this.Resizable = true;
			this.CopyHistory = false;
		}
	}
}
