using System;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence
{
    /// <summary>
    /// The designer's "inherit workflow permissions" (028's WorkflowBuilderService calls it):
    /// an activity inherits its workflow's permissions once it holds none of its own, so its own are deleted.
    /// </summary>
    public static class AuthorizationServiceInheritance
    {
        public static void InheritWorkflowPermissions(this IAuthorizationService service, Guid activityId)
        {
            service.DeleteActivityPermissions(activityId);
        }
    }
}
