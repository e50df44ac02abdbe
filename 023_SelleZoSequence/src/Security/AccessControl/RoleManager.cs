using System;
using System.Collections.Generic;
using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The stored roles of a module with their rules, read from the access control data provider.
    /// An editable manager stores added, changed and deleted roles and changed rules on
    /// <see cref="AcceptChanges"/>.
    /// </summary>
    public sealed class RoleManager : IDisposable
    {
        private readonly AccessControlModule module;
        private readonly RoleCollection roles;

        internal RoleManager(AccessControlModule module, bool editable)
        {
            this.module = module;
            Editable = editable;
            roles = new RoleCollection(module);
            IAccessControlDataProvider provider = module.Context.DataProvider;
            if (provider == null)
                return;

            foreach (RoleEntry entry in provider.GetRoles(module.Id))
            {
                roles.Add(entry);
            }
            foreach (AuthorizedComponent component in module.Components)
            {
                foreach (RuleEntry rule in provider.GetRules(module.Id, component.Id))
                {
                    roles[rule.RoleInternalId]?.RuleSet.Add(rule);
                }
            }
        }

        public bool Editable { get; private set; }

        /// <summary>
        /// The module whose roles this manager holds.
        /// </summary>
        public AccessControlModule Module
        {
            get { return module; }
        }

        public RoleCollection Roles
        {
            get { return roles; }
        }

        internal RoleCollection RoleCollection
        {
            get { return roles; }
        }

        public AuthorizedComponentCollection Components
        {
            get { return module.Components; }
        }

        /// <summary>
        /// Stores the changes: deleted roles are removed, new roles added (they get their internal
        /// id), renamed roles updated, and the rules whose actions were set written.
        /// </summary>
        public void AcceptChanges()
        {
            if (!Editable)
                throw new InvalidOperationException("The role manager was not opened for editing.");

            IAccessControlDataProvider provider = module.Context.DataProvider;
            foreach (Role role in roles.Deleted)
            {
                provider.DeleteRole(role.InternalId);
            }
            roles.Deleted.Clear();

            foreach (Role role in roles)
            {
                if (role.IsNew)
                {
                    role.Entry.InternalId = provider.AddRole(module.Id, role.Id, role.Name, role.Description);
                    role.IsNew = false;
                }
                else if (role.Changed)
                {
                    provider.UpdateRole(role.Entry);
                }
                role.Changed = false;

                foreach (AuthorizedComponentRule rule in role.RuleSet.Rules)
                {
                    if (!rule.Changed)
                        continue;
                    rule.Entry.RoleInternalId = role.InternalId;
                    provider.UpdateRule(rule.Entry);
                    rule.Changed = false;
                }
            }
        }

        public void Dispose()
        {
        }
    }
}
