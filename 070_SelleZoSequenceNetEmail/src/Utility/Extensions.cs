/*
 * Escapes and unescapes the five predefined XML entities. XmlEncode decodes its input first, so
 * text that is already escaped is not escaped twice.
 */
namespace SelleZo.Sequence.Net.Email.Utility
{
    static class Extensions
    {
        public static string XmlEncode(this string input)
        {
            return XmlDecode(input)
                .Replace("&", "&amp;")
                .Replace("\"", "&quot;")
                .Replace("'", "&apos;")
                .Replace("<", "&lt;")
                .Replace(">", "&gt;");
        }

        public static string XmlDecode(this string input)
        {
            // &amp; is replaced last, so "&amp;lt;" decodes to "&lt;" rather than to "<".
            return input
                .Replace("&quot;", "\"")
                .Replace("&apos;", "'")
                .Replace("&lt;", "<")
                .Replace("&gt;", ">")
                .Replace("&amp;", "&");
        }
    }
}
