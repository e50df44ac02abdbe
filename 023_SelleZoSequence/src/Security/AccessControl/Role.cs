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

        /// <summary>Added to an editable role manager and not stored yet.</summary>
        internal bool IsNew { get; set; }

        /// <summary>Renamed or described anew since it was read or stored.</summary>
        internal bool Changed { get; set; }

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
            set
            {
                Entry.Name = value;
                Changed = true;
            }
        }

        public string Description
        {
            get { return Entry.Description; }
            set
            {
                Entry.Description = value;
                Changed = true;
            }
        }

        public bool IsSystem
        {
            get { return Entry.IsSytem; }
        }

        public RuleSet RuleSet { get; private set; }
    }
}
