using System.Globalization;

namespace SelleZo.Sequence.Jobs.Utility
{
    /// <summary>
    /// Formatting of resource texts.
    /// </summary>
    internal static class RsUtil
    {
        /// <summary>
        /// Fills the composite format placeholders ({0}, {1}...) of a resource text in the current culture.
        /// </summary>
        internal static string Format(string text, params object[] args)
        {
            if (args == null || args.Length == 0)
                return text;

            return string.Format(CultureInfo.CurrentCulture, text, args);
        }
    }
}
