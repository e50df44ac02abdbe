using System;

namespace SelleZo.Sequence.Globalization
{
    /// <summary>
    /// Specifies that a member marked with this attribute can be localized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public sealed class LocalizableMemberAttribute : Attribute
    {
        /// <summary>
        /// Creates a new LocalizableMemberAttribute instance.
        /// </summary>
        public LocalizableMemberAttribute()
        {
        }
    }
}
