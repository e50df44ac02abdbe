/*
 * Grants designer read and write access to administrators and developers only. Write access is
 * decided exactly like read access.
 */
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Design.Web
{
    public class ComponentAuthorizationService : IComponentAuthorizationService
    {
        public virtual bool CheckReadAccess(object component, ComponentDesignerHost host)
        {
            AuthenticatedUser user = host.GetService<IWorkflowEngine>().GetCurrentUserWithCheck();
            // A null user from the engine means access is denied. The component argument plays no
            // part in the decision.
            return user != null && (user.IsAdministrator || user.IsDeveloper);
        }

        public virtual bool CheckWriteAccess(object component, ComponentDesignerHost host)
        {
            return CheckReadAccess(component, host);
        }
    }
}
