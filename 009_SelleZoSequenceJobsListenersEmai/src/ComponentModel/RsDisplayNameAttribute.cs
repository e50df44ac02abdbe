using System;
using System.ComponentModel;
using System.Resources;

using SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel
{
    // The core's internals are visible to this assembly (for TypeUtil), so the core's own Rs would
    // be found first: this assembly's Rs is named here.
    using Rs = SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources.Rs;

    internal sealed class RsDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// The chained constructor already sets the name; this line sets it again from the same
        /// resource manager.
        /// </summary>
        public RsDisplayNameAttribute(string name)
            : this(name, () => Rs.ResourceManager)
        {
            base.DisplayNameValue = Rs.ResourceManager.GetString(name);
        }

        /// <summary>
        /// The accessor is called once, at construction, so later culture changes do not refresh
        /// the name.
        /// </summary>
        public RsDisplayNameAttribute(string name, Func<ResourceManager> resourceAccessor)
        {
            base.DisplayNameValue = resourceAccessor().GetString(name);
        }
    }
}
