/*
 * Lets a user who is both an operations manager and a team leader choose a role, and sends
 * everyone else straight on. Operations managers and team leaders go to configurable default pages
 * and team members to their task list. Anyone else gets a false result, which sends them to the
 * error page through the base OnLoad. Links and redirects carry solutionId, and all but the
 * team-member one carry groupId.
 */
using System;
using System.Web;
using System.Web.UI.WebControls;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.HotOperations.Web
{
    public class RoleSelection : HotOperationsPortalBasePage
    {
        protected Label RoleQuestionLabel;
        protected HyperLink OpsManagerLink;
        protected HyperLink TeamLeaderLink;

        /// <summary>
        /// App variable with a fallback; the value must hold no query string of its own, because
        /// "?solutionId=" is appended to it.
        /// </summary>
        public string OpsManagerDefaultPage
        {
            get
            {
                return ConfigUtil.GetAppVariablesValue("Portal.HotOperations.OpsManager.DefaultPage", "OpsManager/Dashboard.aspx");
            }
        }

        public string TeamLeaderDefaultPage
        {
            get
            {
                return ConfigUtil.GetAppVariablesValue("Portal.HotOperations.TeamLeader.DefaultPage", "TeamLeader/Dashboard.aspx");
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            this.RoleQuestionLabel.Text = ResourceManager.GetString("ChooseRoleQuestion");
            this.OpsManagerLink.Text = ResourceManager.GetString("OPERATION_MANAGER");
            this.TeamLeaderLink.Text = ResourceManager.GetString("TEAM_LEADER");            
            // The markup's NavigateUrl gets the ids appended; for example, solution G and group 5
            // give "<url>?solutionId=G&groupId=5".
            OpsManagerLink.NavigateUrl += "?solutionId=" + SolutionContext.SolutionId + "&groupId=" + SolutionContext.OpsManagerGroupId;
            TeamLeaderLink.NavigateUrl += "?solutionId=" + SolutionContext.SolutionId + "&groupId=" + SolutionContext.TeamLeaderGroupId;
        }

        protected internal override bool ValidateAccess()
        {
            // Checked first, so a user holding both roles stays on this page to choose.
            if(SolutionContext.IsTeamLeader && SolutionContext.IsOpsManager)
            {
                return true;
            }
            else if (SolutionContext.IsOpsManager)
            {
                // Redirect with endResponse false plus CompleteRequest avoids
                // ThreadAbortException; returning true keeps the base OnLoad from transferring to
                // the error page.
                Response.Redirect(
                    this.OpsManagerDefaultPage + "?solutionId=" + SolutionContext.SolutionId + "&groupId=" + SolutionContext.OpsManagerGroupId,
                    false
                );
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return true;
            }
            else if (SolutionContext.IsTeamLeader)
            {
                Response.Redirect(
                    this.TeamLeaderDefaultPage + "?solutionId=" + SolutionContext.SolutionId + "&groupId=" + SolutionContext.TeamLeaderGroupId,
                    false
                );
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return true;
            }
            else if (SolutionContext.IsTeamMember)
            {
                Response.Redirect(
                    "TeamMember/TasksList.aspx?solutionId=" + SolutionContext.SolutionId,
                    false
                );
                HttpContext.Current.ApplicationInstance.CompleteRequest();
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
