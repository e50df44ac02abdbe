using System.Collections.Generic;
using System.Linq;

namespace SelleZo.Sequence.IdentityModel.Tokens
{
    /// <summary>
    /// Extension methods for <see cref="IEnumerable{T}"/>
    /// </summary>
    internal static class IEnumerableExtensionMethods
    {
        /// <summary>
        /// Returns true when the sequence is null or has no elements.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> iEnumerable)
        {
            // Count() enumerates the whole sequence, and lazy sequences are re-evaluated on every
            // call.
            return iEnumerable == null || iEnumerable.Count() == 0;
        }
    }
}
