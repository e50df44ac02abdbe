/*
 * Lets a user open the activity permissions page only with both the SetRuntimePermissions and View
 * design-time actions on the workflow's space.
 */
namespace SelleZo.Sequence.Design.Web.UI.Security
{
    using SelleZo.Sequence.Design.Security.AccessControl;
    using SelleZo.Sequence.Runtime;

    public class BaseOrganizationBasedActivityPermissionsPage : ActivityPage
    {
        protected override bool IsAccessAllowed()
        {
            return this.HasDesignTimePermissions(this.Workflow.Space,
                WorkflowDesignTimeAuthorizedActions.SetRuntimePermissions,
                WorkflowDesignTimeAuthorizedActions.View);
        }
    }
}
