using System.Collections.Generic;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// A role's rule on one component: each action of the component is permitted, denied or not specified.
    /// </summary>
    public sealed class Rule
    {
        private readonly AuthorizedComponent component;

        internal Rule(AuthorizedComponent component, RuleEntry entry)
        {
            this.component = component;
            Entry = entry;
        }

        public RuleEntry Entry { get; private set; }

        public IEnumerable<AuthorizedAction> Actions
        {
            get { return component.Actions; }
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
            }
        }

        private int GetBit(string actionName)
        {
            var action = component.FindAction(actionName);
            if (action == null)
                throw new KeyNotFoundException(string.Format("The component '{0}' has no action '{1}'.", component.QualifiedName, actionName));
            return action.Value;
        }
    }
}
