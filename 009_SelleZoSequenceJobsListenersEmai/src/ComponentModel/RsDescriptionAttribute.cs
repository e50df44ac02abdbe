using System;
using System.ComponentModel;

using SelleZo.Sequence.Jobs.Listeners.Email.Activities.Resources;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities.ComponentModel
{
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
