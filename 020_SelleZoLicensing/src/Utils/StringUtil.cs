/*
 * Wraps the string checks and comparisons of the licensing classes in one place.
 */
namespace SelleZo.Licensing.Utils
{
    using System;

    /// <summary>
    /// String tests and ordinal comparisons used by the licensing classes.
    /// </summary>
    internal static class StringUtil
    {
        public static bool IsNullOrEmpty(string value)
        {
            return String.IsNullOrEmpty(value);
        }

        public static int CompareOrdinal(string strA, string strB)
        {
            return String.CompareOrdinal(strA, strB);
        }

        public static int CompareOrdinalIgnoreCase(string strA, string strB)
        {
            // Ignores case without using the current culture, so "GUID" and "guid" compare equal.
            return String.Compare(strA, strB, StringComparison.OrdinalIgnoreCase);
        }

        public static bool EndsWithOrdinalIgnoreCase(string value, string suffix)
        {
            // Throws NullReferenceException for a null value, while the comparisons above accept
            // null.
            return value.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);
        }
    }
}
