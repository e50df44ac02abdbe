/*
 * Base for team-member pages: access requires IsTeamMember; with no RoleName, no groups are
 * selected.
 */
namespace SelleZo.Sequence.HotOperations.Web
{
    public class HotOperationsTeamMemberBasePage : HotOperationsPortalBasePage
    {
        protected internal override bool ValidateAccess()
        {
            return SolutionContext.IsTeamMember;
        }
    }
}
