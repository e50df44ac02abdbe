using System;
using System.Collections.Generic;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A role's rules, one per component of the module, made on first use.
    /// </summary>
    public sealed class RuleSet
    {
        private readonly Role role;
        private readonly AccessControlModule module;
        private readonly Dictionary<Guid, AuthorizedComponentRule> rules = new Dictionary<Guid, AuthorizedComponentRule>();

        internal RuleSet(Role role, AccessControlModule module)
        {
            this.role = role;
            this.module = module;
        }

        public AuthorizedComponentRule this[Guid componentId]
        {
            get
            {
                AuthorizedComponentRule rule;
                if (!rules.TryGetValue(componentId, out rule))
                {
                    var entry = new RuleEntry { RoleInternalId = role.InternalId, ComponentId = componentId };
                    // The workflow design-time module lists the virtual roles that rule the runtime
                    // component; in a module without that component their rule holds no action.
                    AuthorizedComponent component = module.Components.Contains(componentId)
                        ? module.Components[componentId]
                        : new AuthorizedComponent(componentId, null, new List<AuthorizedAction>(), new List<DefaultResourceAuthorizationPolicy>());
                    rule = new AuthorizedComponentRule(component, entry);
                    rules.Add(componentId, rule);
                }
                return rule;
            }
        }

        /// <summary>The rule on the component of the given qualified name.</summary>
        public AuthorizedComponentRule this[string componentName]
        {
            get { return this[module.Components[componentName].Id]; }
        }

        internal IEnumerable<AuthorizedComponentRule> Rules
        {
            get { return rules.Values; }
        }

        internal void Add(RuleEntry entry)
        {
            rules[entry.ComponentId] = new AuthorizedComponentRule(module.Components[entry.ComponentId], entry);
        }
    }
}
