using System.Web.UI;
using System.Web.UI.WebControls;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
	public class RoleAssignmentsOptions : ShowModalDialogOptions
	{
		/// <summary>
		/// Fixed 900×610 px dialog without scroll bars or status bar; the hosted page must fit that
		/// size.
		/// </summary>
		public RoleAssignmentsOptions(Control owner, string url)
			: base(owner)
		{
			this.Url = url;
			this.Width = Unit.Pixel(900);
			this.Height = Unit.Pixel(610);
			this.Scrollable = false;
			this.ShowStatusBar = false;
		}
	}
}
