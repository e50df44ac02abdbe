using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A role's rule on one component: each action of the component is permitted, denied or not specified.
    /// </summary>
    public sealed class AuthorizedComponentRule
    {
        private readonly AuthorizedComponent component;

        internal AuthorizedComponentRule(AuthorizedComponent component, RuleEntry entry)
        {
            this.component = component;
            Entry = entry;
        }

        public RuleEntry Entry { get; private set; }

        /// <summary>True once an action's access was set, until the role manager stores the rule.</summary>
        internal bool Changed { get; set; }

        public IEnumerable<AuthorizedAction> Actions
        {
            get { return component.Actions; }
        }

        /// <summary>The component's actions this rule permits.</summary>
        public AuthorizedActionCollection AllowedActions
        {
            get { return new AuthorizedActionCollection(component.Actions.Where(a => (Entry.AllowMask & a.Value) != 0 && (Entry.DenyMask & a.Value) == 0).ToList()); }
        }

        /// <summary>The component's actions this rule denies.</summary>
        public AuthorizedActionCollection DeniedActions
        {
            get { return new AuthorizedActionCollection(component.Actions.Where(a => (Entry.DenyMask & a.Value) != 0).ToList()); }
        }

        public AuthorizedActionAccessType this[string actionName]
        {
            get
            {
                int bit = GetBit(actionName);
                if ((Entry.DenyMask & bit) != 0)
                    return AuthorizedActionAccessType.Deny;
                if ((Entry.AllowMask & bit) != 0)
                    return AuthorizedActionAccessType.Permit;
                return AuthorizedActionAccessType.NotSpecified;
            }
            set
            {
                int bit = GetBit(actionName);
                Entry.AllowMask = value == AuthorizedActionAccessType.Permit ? Entry.AllowMask | bit : Entry.AllowMask & ~bit;
                Entry.DenyMask = value == AuthorizedActionAccessType.Deny ? Entry.DenyMask | bit : Entry.DenyMask & ~bit;
                Changed = true;
            }
        }

        private int GetBit(string actionName)
        {
            // An action the component doesn't hold (a virtual role's rule in a module without its
            // component) has no bit: setting it changes nothing, reading it gives NotSpecified.
            var action = component.FindAction(actionName);
            return action == null ? 0 : action.Value;
        }
    }
}
