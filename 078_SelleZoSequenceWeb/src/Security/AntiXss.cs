namespace SelleZo.Sequence.Web.Security
{
    using System.Globalization;
    using System.Text;

    /// <summary>
    /// Encodes text for output into pages and scripts so that it can't break out of its context.
    /// </summary>
    public static class AntiXss
    {
        /// <summary>
        /// Encodes <paramref name="input"/> for an HTML attribute value, as <see cref="HtmlEncode"/> does (the studio, 002,
        /// names it so).
        /// </summary>
        public static string HtmlAttributeEncode(this string input)
        {
            return HtmlEncode(input);
        }

        /// <summary>
        /// Encodes <paramref name="input"/> for a JavaScript (or JSON) string literal: letters,
        /// digits, space, '.', ',', '-' and '_' stay; every other character becomes \uXXXX.
        /// With <paramref name="emitQuotes"/> the result is wrapped in single quotes.
        /// </summary>
        public static string JavaScriptEncode(this string input, bool emitQuotes)
        {
            var builder = new StringBuilder();
            if (emitQuotes)
            {
                builder.Append('\'');
            }

            if (input != null)
            {
                foreach (char c in input)
                {
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                        || c == ' ' || c == '.' || c == ',' || c == '-' || c == '_')
                    {
                        builder.Append(c);
                    }
                    else
                    {
                        builder.Append("\\u").Append(((int)c).ToString("x4", CultureInfo.InvariantCulture));
                    }
                }
            }

            if (emitQuotes)
            {
                builder.Append('\'');
            }
            return builder.ToString();
        }

        /// <summary>
        /// Encodes <paramref name="input"/> for HTML text or attribute values: the same characters
        /// stay as for script; every other one becomes a numeric character reference (&amp;#NN;).
        /// Null gives an empty string.
        /// </summary>
        public static string HtmlEncode(this string input)
        {
            var builder = new StringBuilder();
            if (input != null)
            {
                foreach (char c in input)
                {
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                        || c == ' ' || c == '.' || c == ',' || c == '-' || c == '_')
                    {
                        builder.Append(c);
                    }
                    else
                    {
                        builder.Append("&#").Append(((int)c).ToString(CultureInfo.InvariantCulture)).Append(';');
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// <see cref="JavaScriptEncode(string, bool)"/> without quotes, as an extension of the text
        /// (039's pages call it so).
        /// </summary>
        public static string JavaScriptEncode(this string input)
        {
            return JavaScriptEncode(input, false);
        }

        /// <summary>
        /// Encodes <paramref name="input"/> for a URL's query or path: the same characters stay as for
        /// script, except the space; every other one becomes %XX of its UTF-8 bytes. Null gives an
        /// empty string.
        /// </summary>
        public static string UrlEncode(this string input)
        {
            var builder = new StringBuilder();
            if (input != null)
            {
                foreach (byte b in Encoding.UTF8.GetBytes(input))
                {
                    char c = (char)b;
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')
                        || c == '.' || c == '-' || c == '_')
                    {
                        builder.Append(c);
                    }
                    else
                    {
                        builder.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                    }
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Encodes <paramref name="input"/> for a CSS value: letters and digits stay; every other
        /// character becomes a CSS escape (\XXXXXX). Null gives an empty string.
        /// </summary>
        public static string CssEncode(string input)
        {
            var builder = new StringBuilder();
            if (input != null)
            {
                foreach (char c in input)
                {
                    if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9'))
                    {
                        builder.Append(c);
                    }
                    else
                    {
                        builder.Append('\\').Append(((int)c).ToString("X6", CultureInfo.InvariantCulture));
                    }
                }
            }
            return builder.ToString();
        }
    }
}
