using System;
using System.ComponentModel;
using System.Resources;

using SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel
{
    // The core's internals are visible to this assembly (for TypeUtil), so the core's own Rs would
    // be found first: this assembly's Rs is named here.
    using Rs = SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources.Rs;

    /// <summary>
    /// Category attribute whose text is looked up through a resource manager when it is localized,
    /// not when constructed.
    /// </summary>
    internal sealed class RsCategoryAttribute : CategoryAttribute
    {
        private Func<ResourceManager> resourceAccessor;

        public RsCategoryAttribute(string category)
            : this(category, () => Rs.ResourceManager)
        {
        }

        public RsCategoryAttribute(string category, Func<ResourceManager> resourceAccessor)
            : base(category)
        {
            this.resourceAccessor = resourceAccessor;
        }

        protected override string GetLocalizedString(string value)
        {
            // Returns null if the key is missing from the resources.
            return resourceAccessor().GetString(value);
        }
    }
}
