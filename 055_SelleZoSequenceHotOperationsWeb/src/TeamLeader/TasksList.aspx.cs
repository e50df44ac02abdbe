/*
 * Team-leader page that differs from the other team-leader pages only by returning true for
 * IncludeRootGroup, which the context copies and the selector passes to its widget.
 */
using SelleZo.Sequence.HotOperations.Views;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Runtime.Web.UI;
using SelleZo.Sequence.Utility;
using SelleZo.Sequence.Views;
using SelleZo.Sequence.Web;
using System.Web.UI;
using System.Resources;
using System.Web.UI.WebControls;
using System.Security;
using SelleZo.Sequence.Security;
using System.Web;

namespace SelleZo.Sequence.HotOperations.Web.TeamLeader
{
    public class TasksList : HotOperationsTeamLeaderBasePage
    {
        public override bool IncludeRootGroup { get { return true; } }
    }
}
