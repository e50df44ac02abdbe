/*
 * Sets the access rules for Obs pages: administrators or users who manage some Obs group, and, for
 * group pages, managers of that specific group in the hierarchy.
 */
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Studio.BasePages
{
    public class ObsGroupSecuredPage : ObsSecuredPage
    {
        protected Obs.Group group;

        protected override bool IsAccessAllowed()
        {
            IObsInternalService internalService = Engine.GetService<IObsInternalService>();

            // A null group refuses access, so a derived page must assign group before the check
            // runs in PreInit or before it calls EnsurePermissions.
            if (group == null)
            {
                return (false);
            }

            return (CurrentUser != null && (CurrentUser.IsAdministrator || internalService.IsGroupManagerOfGroupInObsHierarchy(CurrentUser.UserId, group.GroupId)));
        }
    }

    public class ObsSecuredPage : AdministrationSecuredPage
    {
        protected override bool IsAccessAllowed()
        {
            IObsService2 obsService = Engine.GetService<IObsService2>();

            return (CurrentUser != null && (CurrentUser.IsAdministrator || obsService.IsUserGroupManager(CurrentUser.UserId)));
        }
    }
}
