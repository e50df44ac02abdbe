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
        private readonly Dictionary<Guid, Rule> rules = new Dictionary<Guid, Rule>();

        internal RuleSet(Role role, AccessControlModule module)
        {
            this.role = role;
            this.module = module;
        }

        public Rule this[Guid componentId]
        {
            get
            {
                Rule rule;
                if (!rules.TryGetValue(componentId, out rule))
                {
                    var entry = new RuleEntry { RoleInternalId = role.InternalId, ComponentId = componentId };
                    rule = new Rule(module.Components[componentId], entry);
                    rules.Add(componentId, rule);
                }
                return rule;
            }
        }

        internal void Add(RuleEntry entry)
        {
            rules[entry.ComponentId] = new Rule(module.Components[entry.ComponentId], entry);
        }
    }
}
