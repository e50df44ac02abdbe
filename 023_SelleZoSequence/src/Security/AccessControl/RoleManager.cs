using System.Collections.Generic;
using SelleZo.Sequence.Providers;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// The stored roles of a module with their rules, read from the access control data provider.
    /// </summary>
    public sealed class RoleManager
    {
        private readonly RoleCollection roles;

        internal RoleManager(AccessControlModule module, bool editable)
        {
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

        public IEnumerable<Role> Roles
        {
            get { return roles; }
        }

        internal RoleCollection RoleCollection
        {
            get { return roles; }
        }
    }
}
