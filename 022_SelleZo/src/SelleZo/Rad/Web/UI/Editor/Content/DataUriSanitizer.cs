/*
 * Checks each img tag's inline base64 data. The callback returns an empty string when the data
 * fails to decode, exceeds MaxInlineImageSize bytes or fails ImageConverter's check, and returns
 * the tag text otherwise.
 */
using System;
using System.Text.RegularExpressions;
using System.Drawing;

namespace SelleZo.Rad.Web.UI.Editor.Content
{
    public class DataUriSanitizer : IContentSanitizer
    {
		public static int MaxInlineImageSize;

        public string Sanitize(string input)
        {
            return HtmlTagSanitizer.SanitizeTags(input, "img", (Match match) =>
            {
                // Captures the text between ";base64," and the next double quote. With no match
                // the value is empty and the tag is returned as is.
                var base64String = Regex.Match(match.Value, ";base64,(?'data'[^\"]+)\"")?.Groups["data"]?.Value;

                if (!String.IsNullOrEmpty(base64String))
                {
                    byte[] data;

                    try
                    {
                        data = Convert.FromBase64String(base64String);
                    }
                    catch (FormatException)
                    {
                        return String.Empty;
                    }

					// The limit applies to decoded bytes. With a limit of 1000, a 1001-byte image
					// is rejected and a 1000-byte one passes.
					if (data?.Length > MaxInlineImageSize)
					{
						return String.Empty;
					}

					ImageConverter ic = new ImageConverter();
					if (!ic.IsValid(data))
					{
						return String.Empty;
					}
                }

                return match.Value;
            });
        }
    }
}
