using System;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A named set of rules of a module.
    /// </summary>
    public sealed class Role
    {
        internal Role(AccessControlModule module, RoleEntry entry)
        {
            Entry = entry;
            RuleSet = new RuleSet(this, module);
        }

        internal RoleEntry Entry { get; private set; }

        public int InternalId
        {
            get { return Entry.InternalId; }
        }

        public Guid Id
        {
            get { return Entry.Id; }
        }

        public string Name
        {
            get { return Entry.Name; }
        }

        public string Description
        {
            get { return Entry.Description; }
        }

        public bool IsSystem
        {
            get { return Entry.IsSytem; }
        }

        public RuleSet RuleSet { get; private set; }
    }
}
