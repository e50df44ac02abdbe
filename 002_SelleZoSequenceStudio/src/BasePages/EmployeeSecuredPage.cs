/*
 * Entry page for employee records, whose permission rule also admits a group manager of that
 * employee in the Obs hierarchy.
 */
using System.Data.SqlClient;
using System.Web.UI;

namespace SelleZo.Sequence.Studio.BasePages
{
    public class EmployeeSecuredPage : EntityQueryPage
    {
        /// <summary>
        /// Reads "Id" from the request, or "EmpId" when Id is empty, and caches the number in
        /// ViewState. When both are missing, int.Parse throws ArgumentNullException; non-numeric
        /// text throws FormatException.
        /// </summary>
        private int EmployeeId
        {
            get
            {
                int empId = 0;

                if (ViewState["EmpId"] == null)
                {
                    //  In case:
                    //  1. EmployeeProfile page
                    //  2. this page will be inherit from this class and will be used "Id" parameter value to point User table item.

                    string tempIdVal = Request["Id"];

                    if (string.IsNullOrEmpty(tempIdVal))
                    {
                        tempIdVal = Request["EmpId"];
                    }

                    ViewState["EmpId"] = empId = int.Parse(tempIdVal);
                }
                else
                {
                    empId = int.Parse(ViewState["EmpId"].ToString());
                }

                return empId;
            }
        }

        /// <summary>
        /// Follows the base rule's order with one step added. Administrators, and developers on
        /// user tables, get Write; next, a group manager of the employee in the Obs hierarchy gets
        /// Write; otherwise the authorization service's table permission applies. Tables outside
        /// the system and user namespaces get None. The employee id is read before the namespace
        /// test, so a bad id throws even then.
        /// </summary>
        protected override Security.TablePermissionAccess GetAccessPermission()
        {
            Security.TablePermissionAccess permission = Security.TablePermissionAccess.None;
            int empId = EmployeeId;

            if (IsSystemTable || IsUserTable)
            {
                if (CurrentUser.IsAdministrator || (IsUserTable && CurrentUser.IsDeveloper))
                {
                    permission = Security.TablePermissionAccess.Write;
                }
                else
                {
                    if (ObsInternalService.IsGroupManagerOfUserInObsHierarchy(CurrentUser.UserId, empId))
                    {
                        permission = Security.TablePermissionAccess.Write;
                    }
                    else
                    {
                        permission = AuthorizationService.GetTablePermission(CurrentUser.UserId, TableId);
                    }
                }
            }
            return permission;
        }
    }
}
