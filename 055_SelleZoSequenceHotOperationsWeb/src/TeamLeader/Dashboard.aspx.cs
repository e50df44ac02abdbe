/*
 * Team-leader page that adds no code; the team-leader base page checks access, builds the solution
 * context and adds the selector.
 */
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Web;
using System.Web.UI;
using System.Resources;
using System.Web.UI.WebControls;
using System.Security;
using SelleZo.Sequence.Security;
using System.Web;

namespace SelleZo.Sequence.HotOperations.Web.TeamLeader
{
    public class Dashboard : HotOperationsTeamLeaderBasePage
    {
    }
}
