/*
 * Gives code access to the ribbon's image controls, which are declared in the markup; the class
 * adds no behaviour of its own.
 */
using System.Web.UI.WebControls;
using SelleZo.Sequence.Design.Web.UI;

namespace SelleZo.Sequence.Analytics.Design
{
	/// <summary>
	/// Ribbon of the dashboard editor.
	/// </summary>
	public class DashboardEditorRibbon : SequenceUserControl
	{
		protected System.Web.UI.WebControls.Image RenameDashabordImage;
		protected System.Web.UI.WebControls.Image Image1;
		protected System.Web.UI.WebControls.Image Image3;
		protected System.Web.UI.WebControls.Image DeployImage;
	}
}
