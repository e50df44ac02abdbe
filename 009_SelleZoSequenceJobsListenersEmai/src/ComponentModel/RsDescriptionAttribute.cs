using System;
using System.ComponentModel;

using SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel
{
    // The core's internals are visible to this assembly (for TypeUtil), so the core's own Rs would
    // be found first: this assembly's Rs is named here.
    using Rs = SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources.Rs;

    /// <summary>
    /// Description is resolved once, at construction, from this assembly's resources.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class RsDescriptionAttribute : DescriptionAttribute
    {
        public RsDescriptionAttribute(string description)
        {
            base.DescriptionValue = Rs.ResourceManager.GetString(description);
        }
    }
}
