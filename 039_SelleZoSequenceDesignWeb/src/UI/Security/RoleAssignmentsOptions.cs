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

		/// <summary>
		/// The role assignments page of one role of a module on a resource.
		/// </summary>
		public RoleAssignmentsOptions(Control owner, System.Guid moduleId, System.Guid resourceId, int roleInternalId)
			: this(owner, string.Format("~/Web/UI/Security/RoleAssignmentsContainer.aspx?moduleId={0}&resourceId={1}&roleId={2}", moduleId, resourceId, roleInternalId))
		{
		}
	}
}
