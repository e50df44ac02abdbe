using System;
using System.Linq;

namespace SelleZo.Sequence.Forms.Design.Utility
{
    /// <summary>
    /// Typed service and attribute look-ups the designer classes use.
    /// </summary>
    internal static class Extensions
    {
        /// <summary>
        /// The service of type T, or null (default) when the provider has none.
        /// </summary>
        internal static T GetService<T>(this IServiceProvider provider)
        {
            return (T)provider.GetService(typeof(T));
        }

        /// <summary>
        /// The first attribute of type T declared on the type (and on its base types when inherit
        /// is true), or null.
        /// </summary>
        internal static T GetAttribute<T>(this Type type, bool inherit) where T : Attribute
        {
            return type.GetCustomAttributes(typeof(T), inherit).OfType<T>().FirstOrDefault();
        }
    }
}
