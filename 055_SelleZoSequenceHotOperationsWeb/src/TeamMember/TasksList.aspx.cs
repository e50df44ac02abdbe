/*
 * Team-member page with no code of its own; the base page requires IsTeamMember and gives the
 * selector an empty group list and group id 0.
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

namespace SelleZo.Sequence.HotOperations.Web.TeamMember
{
    public class TasksList : HotOperationsTeamMemberBasePage
    {
    }
}
