/*
 * Supplies the role assignment store for one resource of a given module.
 */
using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    public interface IResourceSecurityStoreProvider
    {
        IResourceSecurityStore GetStore(Guid moduleId, ResourceId resourceId);
    }
}
