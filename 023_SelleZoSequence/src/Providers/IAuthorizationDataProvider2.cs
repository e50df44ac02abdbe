/*
 * Supplements the authorization provider with lookups and deletes that address a single workflow,
 * activity or table permission by its own Guid instead of by the entry object.
 */
using System;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Providers
{
    internal interface IAuthorizationDataProvider2 : IDataProvider
    {
        Permission GetWorkflowPermission(Guid permissionId);

        Permission GetActivityPermission(Guid permissionId);

        TablePermission GetTablePermission(Guid permissionId);

        void DeleteWorkflowPermission(Guid permissionId);

        void DeleteActivityPermission(Guid permissionId);

        void DeleteTablePermission(Guid permissionId);
    }
}
