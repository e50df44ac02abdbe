/*
 * Supplies a description attribute whose text is looked up by key through Rs.ResourceManager and
 * stored as the description value.
 */
using System;
using System.ComponentModel;

namespace SelleZo.Sequence.Activities
{
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class RsDescriptionAttribute : DescriptionAttribute
    {
        public RsDescriptionAttribute(string description)
        {
            this.DescriptionValue = Rs.ResourceManager.GetString(description);
        }
    }
}
