using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SelleZo.Sequence.Security.AccessControl
{
    /// <summary>
    /// Actions of a component (all of them, or those a rule permits or denies). Its text is the
    /// actions' display names separated by commas, as the role lists show it.
    /// </summary>
    public sealed class AuthorizedActionCollection : ReadOnlyCollection<AuthorizedAction>
    {
        public AuthorizedActionCollection(IList<AuthorizedAction> actions)
            : base(actions)
        {
        }

        /// <summary>
        /// Whether an action of the given name is in the collection.
        /// </summary>
        public bool Contains(string actionName)
        {
            return this.Any(a => a.Name == actionName);
        }

        public override string ToString()
        {
            return string.Join(", ", this.Select(a => a.DisplayName));
        }
    }
}
