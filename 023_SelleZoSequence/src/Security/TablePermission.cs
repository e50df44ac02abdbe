using System;

namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// A permission on a system table, as the authorization data provider stores it.
    /// </summary>
    [Serializable]
    public class TablePermission
    {
        public Guid TableGuid { get; set; }

        public int UserId { get; set; }

        public int OrgId { get; set; }

        public TablePermissionAccess PermissionAccess { get; set; }
    }
}
