using System;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// An organization-based permission on a workflow or a step, as the authorization data provider stores it.
    /// </summary>
    [Serializable]
    public class Permission
    {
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
