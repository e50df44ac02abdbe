/*
 * Base for team-leader pages: its RoleName selects the team-leader groups in the context, and
 * access requires IsTeamLeader.
 */
namespace SelleZo.Sequence.HotOperations.Web
{
    public class HotOperationsTeamLeaderBasePage : HotOperationsPortalBasePage
    {        
        protected override string RoleName
        {
            get
            {
                return "HotOpsGroupManager";
            }
        }

        protected internal override bool ValidateAccess()
        {
            return SolutionContext.IsTeamLeader;
        }        
    }    
}
