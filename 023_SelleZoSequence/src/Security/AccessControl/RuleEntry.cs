using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The actions a role allows and denies on a component, as bit masks.
    /// </summary>
    public class RuleEntry
    {
        public int Id { get; set; }

        public int RoleInternalId { get; set; }

        public Guid ComponentId { get; set; }

        public int AllowMask { get; set; }

        public int DenyMask { get; set; }
    }
}
