using System;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Reads Guids from request values and other text.
    /// </summary>
    public static class GuidUtil
    {
        /// <summary>
        /// Parses <paramref name="value"/> in any of the Guid formats; false (and Guid.Empty) for
        /// null, empty or malformed text.
        /// </summary>
        public static bool TryParse(string value, out Guid result)
        {
            return Guid.TryParse(value, out result);
        }

        /// <summary>
        /// The Guid of text in any of the Guid formats; Guid.Empty for null, empty or malformed
        /// text (the designer compares table ids read from its settings files so).
        /// </summary>
        public static Guid ConvertFrom(string value)
        {
            Guid result;
            return Guid.TryParse(value, out result) ? result : Guid.Empty;
        }

        /// <summary>
        /// A Guid made from the MD5 hash of the text's UTF-8 bytes: the same text always gives
        /// the same Guid (null counts as empty text).
        /// </summary>
        public static Guid StringToGuid(string value)
        {
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(value ?? string.Empty)));
            }
        }
    }
}
