using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The engine service that holds the access control modules.
    /// </summary>
    public interface IAccessControlService
    {
        /// <summary>
        /// Registers how a module is built; it is built on first use.
        /// </summary>
        void RegisterModule(Guid moduleId, Func<AccessControlServiceContext, AccessControlModule> factory);

        AccessControlModule GetModule(Guid moduleId);

        RoleManager GetRoleManager(Guid moduleId);

        RoleManager GetRoleManager(Guid moduleId, bool editable);

        ResourceSecurity GetResourceSecurity(Guid moduleId, object resource);
    }
}
