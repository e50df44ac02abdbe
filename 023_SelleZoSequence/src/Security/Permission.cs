using System;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// An organization-based permission on a workflow or a step, as the authorization data provider stores it.
    /// </summary>
    [Serializable]
    public class Permission
    {
        public Permission()
        {
        }

        /// <summary>
        /// A stored entry: it grants either a user (userId) or a group (orgId), optionally through
        /// a process role of an activity, and may cascade to related groups.
        /// </summary>
        public Permission(Guid id, Guid workflowElementId, int? userId, string userDisplayName, int? orgId, string orgName, string orgPath,
            ActivityPermissionAccess permissionAccess, Guid roleActivityId, ProcessRole processRole, bool isEntireOrganization, CascadeType cascadeType, bool publicMode)
        {
            Id = id;
            WorkflowElementId = workflowElementId;
            UserId = userId.GetValueOrDefault();
            UserDisplayName = userDisplayName;
            OrgId = orgId.GetValueOrDefault();
            OrgName = orgName;
            OrgPath = orgPath;
            PermissionAccess = permissionAccess;
            RoleActivityId = roleActivityId;
            ProcessRole = processRole;
            IsEntireOrganization = isEntireOrganization;
            CascadeType = cascadeType;
            PublicMode = publicMode;
        }

        /// <summary>
        /// A new entry, given its own id, with no display names (the store reads those).
        /// </summary>
        public Permission(Guid workflowElementId, int? userId, int? orgId, ActivityPermissionAccess permissionAccess, Guid roleActivityId,
            ProcessRole processRole, bool isEntireOrganization, CascadeType cascadeType, bool publicMode)
            : this(Guid.NewGuid(), workflowElementId, userId, orgId, permissionAccess, roleActivityId, processRole, isEntireOrganization, cascadeType, publicMode)
        {
        }

        /// <summary>
        /// A new entry that says whether it covers the entire workflow (the permission editors).
        /// </summary>
        public Permission(Guid workflowElementId, int? userId, int? orgId, ActivityPermissionAccess permissionAccess, Guid roleActivityId,
            ProcessRole processRole, bool isEntireOrganization, CascadeType cascadeType, bool publicMode, bool entireWorkflow)
            : this(workflowElementId, userId, orgId, permissionAccess, roleActivityId, processRole, isEntireOrganization, cascadeType, publicMode)
        {
            EntireWorkflow = entireWorkflow;
        }

        public Permission(Guid id, Guid workflowElementId, int? userId, int? orgId, ActivityPermissionAccess permissionAccess, Guid roleActivityId,
            ProcessRole processRole, bool isEntireOrganization, CascadeType cascadeType, bool publicMode)
            : this(id, workflowElementId, userId, null, orgId, null, null, permissionAccess, roleActivityId, processRole, isEntireOrganization, cascadeType, publicMode)
        {
        }

        public Guid Id { get; set; }

        public string UserDisplayName { get; set; }

        public string OrgName { get; set; }

        public string OrgPath { get; set; }

        public ProcessRole ProcessRole { get; set; }

        public CascadeType CascadeType { get; set; }

        public Guid WorkflowElementId { get; set; }

        public Guid RoleActivityId { get; set; }

        public int UserId { get; set; }

        public int OrgId { get; set; }

        public bool IsEntireOrganization { get; set; }

        public bool PublicMode { get; set; }

        public bool EntireWorkflow { get; set; }

        public ActivityPermissionAccess PermissionAccess { get; set; }
    }
}
