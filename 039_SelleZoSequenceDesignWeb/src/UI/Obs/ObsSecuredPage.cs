/*
 * Grants access to OBS administration pages to administrators and to any user the OBS service
 * reports as a group manager. When there is no current user, the result stays false and access is
 * denied.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Security.Principal;

using SelleZo.Sequence.Design.Web.UI.Administration;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security.AccessControl;
using SelleZo.Sequence.Design.Web.UI.Tables;

namespace SelleZo.Sequence.Design.Web.UI.Obs
{
    public class ObsSecuredPage : AdministrationSecuredPage
    {
        protected override bool IsAccessAllowed()
        {
            var isAllowed = false;
            var user = this.CurrentUser;
            if (user != null)
            {
                if (user.IsAdministrator)
                {
                    isAllowed = true;
                }
                else if (this.Engine.GetService<IObsService2>().IsUserGroupManager(user.UserId))
                {
                    isAllowed = true;
                }
            }
            return isAllowed;
        }
    }
}
