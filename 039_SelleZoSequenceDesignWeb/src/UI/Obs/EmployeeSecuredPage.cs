/*
 * Decides table permission for employee pages. Administrators, and developers on user tables, get
 * write access; failing that, a manager of the employee in the OBS hierarchy gets write access.
 * Otherwise the authorization service's table permission applies, and tables that are neither
 * system nor user tables get None.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Design.Web.UI.Tables;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
	public class EmployeeSecuredPage : Tables.EntityQueryPage
	{
		private int EmployeeId
		{
			get
			{
				int emp = 0;
				// The first read takes Id, falls back to EmpId, and caches the result so postbacks
				// reuse it; int.Parse throws if neither parameter holds a number.
				if (this.ViewState["EmpId"] == null)
				{
					string strEmp = Request["Id"];
					if (string.IsNullOrEmpty(strEmp))
					{
						strEmp = Request["EmpId"];
					}
					this.ViewState["EmpId"] = emp = int.Parse(strEmp);
				}
				else
				{
					emp = int.Parse(this.ViewState["EmpId"].ToString());
				}
				return emp;
			}
		}

		protected override TablePermissionAccess GetAccessPermission()
		{
			TablePermissionAccess permission = TablePermissionAccess.None;

			// The id is read before the table check, so a missing id throws even when the result
			// would be None.
			int empId = EmployeeId;

			if (this.IsSystemTable || this.IsUserTable)
			{
				if ((this.CurrentUser.IsAdministrator) || (this.IsUserTable && this.CurrentUser.IsDeveloper))
				{
					permission = TablePermissionAccess.Write;
				}
				else if (ObsInternalService.IsGroupManagerOfUserInObsHierarchy(CurrentUser.UserId, empId))
				{
					permission = TablePermissionAccess.Write;
				}
				else
				{
					permission = AuthorizationService.GetTablePermission(this.CurrentUser.UserId, TableId);
				}
			}

			return permission;
		}
	}
}
