using System;
using System.Configuration;
using System.Linq;

namespace SelleZo.Sequence.Design.Configuration
{
    /// <summary>
    /// The designer's help links: a help page's id is made from the title of the window it helps
    /// with, its address from the help site the "SelleZo.Sequence.Design.HelpBaseUrl" setting
    /// names. Without that setting there is no help and the help buttons stay hidden. The help link
    /// buttons use it.
    /// </summary>
    public static class HelpLinks
    {
        public const string HelpBaseUrlKey = "SelleZo.Sequence.Design.HelpBaseUrl";

        /// <summary>The title's letters and digits; empty for an empty title.</summary>
        public static string GetHelpLinkId(string title)
        {
            return string.IsNullOrEmpty(title) ? string.Empty : new string(title.Where(char.IsLetterOrDigit).ToArray());
        }

        /// <summary>The help page of the id on the help site; empty when either is missing.</summary>
        public static string GetHelpLinkUrl(string helpLinkId)
        {
            string baseUrl = ConfigurationManager.AppSettings[HelpBaseUrlKey];
            if (string.IsNullOrEmpty(baseUrl) || string.IsNullOrEmpty(helpLinkId))
            {
                return String.Empty;
            }
            return baseUrl.TrimEnd('/') + "/" + Uri.EscapeDataString(helpLinkId);
        }
    }
}
