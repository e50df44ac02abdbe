/*
 * Restricts pages about one OBS group to administrators and to a user who manages that group in
 * the OBS hierarchy; a missing current user is denied.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Obs;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
	public class ObsGroupSecuredPage : ObsSecuredPage
	{
		protected Group group;

		protected override bool IsAccessAllowed()
		{
			bool isAllowed = false;
			// The group field must be set before this check runs; while it is null, access is
			// refused even to administrators.
			if (this.@group == null) return false;
			
			var user = this.CurrentUser;
			if (user != null) {
				if (user.IsAdministrator) {
					isAllowed = true;
				}
				else if (this.Engine.GetService<IObsInternalService>().IsGroupManagerOfGroupInObsHierarchy(user.UserId, this.group.GroupId)) {
					isAllowed = true;
				}
			}
			return isAllowed;
		}
	}
}
