/*
 * Restricts data stream deployment pages to administrators and to users whose table permission on
 * the fixed tableId is exactly Write; with no current user, access is denied.
 */
using System;
using SelleZo.Sequence.DataStreams.Runtime;
using SelleZo.Sequence.DataStreams;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Design.Security.AccessControl;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Security.Administration.WebUI;
using SelleZo.Sequence.Web.UI;

namespace SelleZo.Sequence.Design.Web.UI.Deployment
{
    public class DataStreamDeploymentPage : DeploymentPage
    {

        private static readonly Guid tableId = new Guid("86093b5e-e112-481e-966a-49d536f9197e");
        protected override bool IsAccessAllowed()
        {
            AuthenticatedUser user = CurrentUser;
            // The authorization service is only consulted when the user is not an administrator.
            return user != null && (user.IsAdministrator || Engine.GetService<IAuthorizationService>().GetTablePermission(user.UserId, tableId) == TablePermissionAccess.Write);
        }

    }
}
