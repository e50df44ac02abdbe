using System.Globalization;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// The data model designer's script texts are formatted with the invariant culture.
    /// </summary>
    internal static class StringFormatExtensions
    {
        public static string FormatInvariant(this string format, params object[] args)
        {
            return string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
