using System.Globalization;

namespace SelleZo.Rad.Web.UI
{
    internal static partial class InputUtil
    {
        /// <summary>
        /// Expands a one-letter standard date format ("d", "D", "t", "T", "g", "G", "f", "F")
        /// to the culture's pattern; other formats are returned unchanged.
        /// </summary>
        public static string MapDateFormatShortCuts(string format, DateTimeFormatInfo info)
        {
            switch (format)
            {
                case "d": return info.ShortDatePattern;
                case "D": return info.LongDatePattern;
                case "t": return info.ShortTimePattern;
                case "T": return info.LongTimePattern;
                case "f": return info.LongDatePattern + " " + info.ShortTimePattern;
                case "F": return info.FullDateTimePattern;
                case "g": return info.ShortDatePattern + " " + info.ShortTimePattern;
                case "G": return info.ShortDatePattern + " " + info.LongTimePattern;
                default: return format;
            }
        }
    }
}
