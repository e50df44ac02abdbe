using System;
using System.Text.RegularExpressions;

namespace SelleZo.Rad.Web.UI.Editor.Content
{
    /// <summary>
    /// Runs a replacement over every opening tag with the given name; the callback returns the
    /// text that takes the tag's place (the tag itself to keep it, empty to drop it).
    /// </summary>
    internal static class HtmlTagSanitizer
    {
        public static string SanitizeTags(string input, string tagName, Func<Match, string> evaluator)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }
            Regex tag = new Regex("<" + Regex.Escape(tagName) + "\\b[^>]*>", RegexOptions.IgnoreCase);
            return tag.Replace(input, new MatchEvaluator(evaluator));
        }
    }
}
