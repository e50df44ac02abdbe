/*
 * Team-leader page with no code of its own; the team-leader base page builds the context, requires
 * IsTeamLeader and adds the selector with team-leader groups.
 */
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web;
using SelleZo.Sequence.Web.UI.Portal;
using System.Security;
using System.Web.UI;
using System.Resources;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Security;
using System.Web;
using System.Web.UI.HtmlControls;

namespace SelleZo.Sequence.HotOperations.Web.TeamLeader
{
    public class AssignmentBoard : HotOperationsTeamLeaderBasePage
    {
    }
}
