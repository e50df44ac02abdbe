/*
 * Declares the permission store for workflows, activities, groups and tables. Reads either work
 * out what one user may do, as a single access value or as a map from ids to access values, or
 * list the raw permission entries of an item. Writes add, update or delete one entry, or clear all
 * entries of a workflow or activity. Activity access lookups come in four overloads, keyed by
 * definition id or instance id, with or without a message instance.
 */
using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Providers
{
    internal interface IAuthorizationDataProvider : IDataProvider
    {
        ActivityPermissionAccess GetWorkflowPermission(int userId, Guid workflowId);

        ActivityPermissionAccess GetWorkflowInstancePermission(int userId, long workfkowInstanceId);

        IList<Permission> GetWorkflowPermissions(Guid workflowId);

        bool WorkflowHasPermissions(Guid workflowId);

        IDictionary<Guid, ActivityPermissionAccess> GetWorkflowsAndPermissions(int userId);

        IDictionary<Guid, ActivityPermissionAccess> GetWorkflowSpacesAndPermissions(int userId);

        /// <summary>
        /// These four overloads differ only in how the activity is identified: definition Guid plus
        /// workflow instance, optionally with a message instance, or an activity instance id,
        /// optionally with a message instance.
        /// </summary>
        ActivityPermissionAccess GetActivityPermission(int userId, Guid activityId, long workflowInstanceId);

        ActivityPermissionAccess GetActivityPermission(int userId, Guid activityId, long messageInstanceId, long workflowInstanceId);

        ActivityPermissionAccess GetActivityPermission(int userId, long activityInstanceId);

        ActivityPermissionAccess GetActivityPermission(int userId, long activityInstanceId, long messageInstanceId);

        IList<Permission> GetActivityPermissions(Guid activityId);

        bool ActivityHasPermissions(Guid activityId);

        IList<Permission> GetGroupPermissions(int groupId);

        /// <summary>
        /// The map is keyed by activity instance id, with one workflow instance as scope.
        /// </summary>
        IDictionary<long, ActivityPermissionAccess> GetActivityInstancesPermissions(int userId, long workflowInstanceId);

        void AddWorkflowPermission(Permission permission);

        void UpdateWorkflowPermission(Permission permission);

        void DeleteWorkflowPermission(Permission permission);

        void DeleteWorkflowPermissions(Guid workflowId);

        void AddActivityPermission(Permission permission);

        void UpdateActivityPermission(Permission permission);

        void DeleteActivityPermission(Permission permission);

        void DeleteActivityPermissions(Guid activityId);

        void InheritWorkflowPermissions(Guid activityId);

        /// <summary>
        /// Table permissions use their own entry and access types, separate from the workflow and
        /// activity ones.
        /// </summary>
        IList<TablePermission> GetTablePermissions(Guid tableId);

        void AddTablePermission(TablePermission permission);

        void UpdateTablePermission(TablePermission permission);

        void DeleteTablePermission(TablePermission permission);

        TablePermissionAccess GetTablePermission(int userId, Guid tableId);
    }
}
