using System;

namespace SelleZo.Rad.Web.UI
{
    /// <summary>
    /// Marks a property whose value the control also hands to its client-side object.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ClientControlPropertyAttribute : Attribute
    {
    }
}
