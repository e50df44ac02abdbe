/*
 * Code-behind for the role assignments page. It overrides IsAccessAllowed so that only users for
 * whom IsAdminOrDeveloper returns true may open it.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using SelleZo.Rad.Web.UI;
using SelleZo.Sequence.AccessControl;
using SelleZo.Sequence.Applications.Profile;
using SelleZo.Sequence.AspNetCompatibility;
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Forms.Configuration;
using SelleZo.Sequence.Forms.Data;
using SelleZo.Sequence.Forms.Web.Configuration;
using SelleZo.Sequence.Forms.Web.Security;
using SelleZo.Sequence.Forms.Web.UI;
using SelleZo.Sequence.Forms.Web.UI.ComponentModel.Tabs;
using SelleZo.Sequence.Forms.Web.UI.Controls;
using SelleZo.Sequence.Forms.Web.UI.Forms;
using SelleZo.Sequence.Security.AccessControl;

namespace SelleZo.Sequence.Design.Web.UI.Security
{
    public class RoleAssignments : DefaultCultureSequencePage
    {
        #region Properties

        #region Overridables

        protected override bool IsAccessAllowed()
        {
            return IsAdminOrDeveloper();
        }

        #endregion

        #endregion
    }
}
