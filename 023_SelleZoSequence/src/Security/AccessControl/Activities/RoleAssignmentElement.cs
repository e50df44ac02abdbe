using System;
using SelleZo.Sequence.Expressions;

namespace SelleZo.Sequence.Security.AccessControl.Activities
{
    /// <summary>
    /// One role assignment a sharing activity makes when it runs: the role (RoleId) given to everyone,
    /// to a group (GroupId, or the group GroupExpression gives; with IncludeChildren its sub-groups too,
    /// with RoleInGroupName only the members holding that organization role) or to a user (UserId, or
    /// the user UserExpression gives).
    /// </summary>
    [Serializable]
    public sealed class RoleAssignmentElement
    {
        public Guid RoleId { get; set; }

        public bool Everyone { get; set; }

        public int? GroupId { get; set; }

        public int? UserId { get; set; }

        public SqExpression GroupExpression { get; set; }

        public SqExpression UserExpression { get; set; }

        public bool IncludeChildren { get; set; }

        public string RoleInGroupName { get; set; }
    }
}
