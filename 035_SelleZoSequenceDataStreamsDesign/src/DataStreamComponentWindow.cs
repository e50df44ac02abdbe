/*
 * Decides who may open data stream component windows and wizards. Each override refuses a missing
 * user. Otherwise it asks the authorization service for that user's permission on one fixed table
 * id. It admits administrators, developers, or users whose permission is Write. Both classes use
 * the same rule.
 */
using System;
using SelleZo.Sequence.Data.Modeling;
using SelleZo.Sequence.Design;
using SelleZo.Sequence.Design.Web;
using SelleZo.Sequence.Design.Web.UI;
using SelleZo.Sequence.Design.Web.ComponentModel;
using SelleZo.Sequence.Design.Web.Services;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.DataStreams.Design
{
    public class DataStreamComponentWindow<T> : SelleZo.Sequence.Design.Web.UI.ComponentWindow<T>
    {
        protected override bool IsAccessAllowed()
        {
            if (this.CurrentUser == null)
            {
                return false;
            }

            // The permission is fetched even for administrators and developers, who pass whatever
            // it is. Any value other than Write leaves only the role flags to decide.
            TablePermissionAccess permission = Engine.GetService<IAuthorizationService>().GetTablePermission(this.CurrentUser.UserId, new Guid("86093B5E-E112-481E-966A-49D536F9197E"));

            return this.CurrentUser != null && (this.CurrentUser.IsAdministrator || this.CurrentUser.IsDeveloper || permission == TablePermissionAccess.Write);
        }
    }
    public class DataStreamComponentWizard<T> : SelleZo.Sequence.Design.Web.UI.ComponentWizard<T>
    {
        protected override bool IsAccessAllowed()
        {
            if (this.CurrentUser == null)
            {
                return false;
            }

            // Same rule as the window class, so a change to one needs the same change here to keep
            // windows and wizards consistent.
            TablePermissionAccess permission = Engine.GetService<IAuthorizationService>().GetTablePermission(this.CurrentUser.UserId, new Guid("86093B5E-E112-481E-966A-49D536F9197E"));

            return this.CurrentUser != null && (this.CurrentUser.IsAdministrator || this.CurrentUser.IsDeveloper || permission == TablePermissionAccess.Write);
        }
    }
}
