using System;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// A permission on a system table, as the authorization data provider stores it.
    /// </summary>
    [Serializable]
    public class TablePermission
    {
        public TablePermission()
        {
        }

        /// <summary>
        /// A stored entry: it grants either a user (userId) or a group (orgId), optionally through
        /// a process role of an activity, and may cascade to related groups.
        /// </summary>
        public TablePermission(Guid id, Guid tableGuid, int? userId, string userDisplayName, int? orgId, string orgName, string orgPath,
            TablePermissionAccess permissionAccess, Guid roleActivityId, ProcessRole processRole, bool isEntireOrganization, CascadeType cascadeType, bool publicMode)
        {
            Id = id;
            TableGuid = tableGuid;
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

        public Guid Id { get; set; }

        public string UserDisplayName { get; set; }

        public string OrgName { get; set; }

        public string OrgPath { get; set; }

        public ProcessRole ProcessRole { get; set; }

        public CascadeType CascadeType { get; set; }

        public Guid TableGuid { get; set; }

        public int UserId { get; set; }

        public int OrgId { get; set; }

        public TablePermissionAccess PermissionAccess { get; set; }

        public Guid RoleActivityId { get; set; }

        public bool IsEntireOrganization { get; set; }

        public bool PublicMode { get; set; }
    }
}
