using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A role of a module as the access control data provider stores it.
    /// </summary>
    public class RoleEntry
    {
        public int InternalId { get; set; }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool IsSytem { get; set; }
    }
}
