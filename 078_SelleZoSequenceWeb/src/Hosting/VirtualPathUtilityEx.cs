/*
 * Static helpers for ASP.NET virtual paths. Most methods pass straight through to
 * System.Web.VirtualPathUtility, and Combine adds an optional trailing slash and an empty-relative
 * shortcut. EscapeName percent-encodes a single name so it can sit inside a path segment. It uses
 * a fixed table for URL-significant characters and keeps ASCII letters and digits. Other
 * characters are looked up in two parallel arrays built by the static constructor.
 */
namespace SelleZo.Sequence.Web.Hosting
{
    using System.Collections.Generic;
    using System.Linq;
    using System.IO;
    using System.Text;
    using System.Web;

    public static class VirtualPathUtilityEx
    {
        private static readonly char[] invalidChars;
        private static readonly string[] escapedInvalidChars;

        static VirtualPathUtilityEx()
        {
            // Merges the platform's invalid file-name and path characters into one set, so a
            // character found in both appears once.
            var charsHashSet = new HashSet<char>();
            charsHashSet.UnionWith(Path.GetInvalidFileNameChars());
            charsHashSet.UnionWith(Path.GetInvalidPathChars());

            invalidChars = charsHashSet.Distinct().ToArray();
            // Kept index-aligned with invalidChars: escapedInvalidChars[i] is the escape for
            // invalidChars[i], and EscapeName relies on that pairing.
            escapedInvalidChars = new string[invalidChars.Length];
            for (int i = 0; i < invalidChars.Length; i++)
            {
                // URL-encodes the character's UTF-8 bytes, for example '<' becomes "%3c".
                escapedInvalidChars[i] = HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(new char[] { invalidChars[i] }));
            }
        }

        public static string Combine(string basePath, string relativePath)
        {
            return Combine(basePath, relativePath, appendTrailingSlashToBasePath: false);
        }

        /// <summary>
        /// VirtualPathUtility.Combine resolves relativePath against the directory part of basePath.
        /// Appending the slash first makes basePath's last segment count as a directory: "/x/y"
        /// plus "z" gives "/x/y/z" with the slash and "/x/z" without it.
        /// </summary>
        public static string Combine(string basePath, string relativePath, bool appendTrailingSlashToBasePath)
        {
            if (appendTrailingSlashToBasePath)
            {
                basePath = VirtualPathUtility.AppendTrailingSlash(basePath);
            }

            // Null or empty relativePath returns basePath without calling the library Combine,
            // though the trailing slash may already have been added.
            if (string.IsNullOrEmpty(relativePath))
            {
                return basePath;
            }

            return VirtualPathUtility.Combine(basePath, relativePath);
        }

        public static string GetDirectory(string virtualPath)
        {
            return VirtualPathUtility.GetDirectory(virtualPath);
        }

        public static string GetFileName(string virtualPath)
        {
            return VirtualPathUtility.GetFileName(virtualPath);
        }

        public static string ToAbsolute(string virtualPath)
        {
            return VirtualPathUtility.ToAbsolute(virtualPath);
        }

        public static string RemoveTrailingSlash(string virtualPath)
        {
            return VirtualPathUtility.RemoveTrailingSlash(virtualPath);
        }

        public static string EscapeName(string name)
        {
            // Null and empty input are returned unchanged, so the result can be null.
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }

            StringBuilder sb = new StringBuilder();

            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];

                // Fixed escapes come first. Escaping '%' itself keeps earlier escapes unambiguous:
                // "a%2fb" becomes "a%252fb" and "a/b" becomes "a%2fb".
                switch (c)
                {
                    case '/':
                        sb.Append("%2f");
                        break;
                    case ':':
                        sb.Append("%3a");
                        break;
                    case '?':
                        sb.Append("%3f");
                        break;
                    case '\0':
                        sb.Append("%00");
                        break;
                    case '\\':
                        sb.Append("%5c");
                        break;
                    case '#':
                        sb.Append("%23");
                        break;
                    case '@':
                        sb.Append("%40");
                        break;
                    case '%':
                        sb.Append("%25");
                        break;
                    case '*':
                        sb.Append("%2a");
                        break;
                    case '+':
                        sb.Append("%2b");
                        break;

                    default:
                        // Only ASCII letters and digits take this shortcut; non-ASCII letters go
                        // through the table scan below.
                        if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                        {
                            sb.Append(c);
                        }
                        else
                        {
                            // Linear scan of the invalid-character table. A match appends its
                            // precomputed escape; anything else, such as '.', '-', a space or a
                            // non-ASCII letter, is appended unchanged.
                            bool find = false;
                            for (var j = 0; j < invalidChars.Length; j++)
                            {
                                if (invalidChars[j] == c)
                                {
                                    sb.Append(escapedInvalidChars[j]);
                                    find = true;
                                    break;
                                }
                            }

                            if (!find)
                            {
                                sb.Append(c);
                            }
                        }

                        break;
                }
            }

            return sb.ToString();
        }
    }
}
