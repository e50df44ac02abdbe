using System;
using System.Globalization;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// The standard formats a date and time is read in; each is a .NET standard format string.
    /// </summary>
    public enum StandardDateTimeFormat
    {
        ShortDate,
        LongDate,
        ShortDateShortTime,
        GeneralDateTime,
        FullDateTime,
        SortableDateTime,
        InvariantDateTimeFormat
    }

    public static class StandardDateTimeFormatExtensions
    {
        /// <summary>
        /// The standard format string of the format.
        /// </summary>
        public static string AsString(this StandardDateTimeFormat format)
        {
            switch (format)
            {
                case StandardDateTimeFormat.ShortDate:
                    return "d";
                case StandardDateTimeFormat.LongDate:
                    return "D";
                case StandardDateTimeFormat.ShortDateShortTime:
                    return "g";
                case StandardDateTimeFormat.GeneralDateTime:
                    return "G";
                case StandardDateTimeFormat.FullDateTime:
                    return "F";
                case StandardDateTimeFormat.SortableDateTime:
                    return "s";
                case StandardDateTimeFormat.InvariantDateTimeFormat:
                    return "o";
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }
    }

    /// <summary>
    /// Reads a date and time from text in a standard or custom format; with neither, in the
    /// culture's own forms.
    /// </summary>
    [Serializable]
    public class StringToDateTimeConverter : IFromFieldValueConverter<string>
    {
        public StandardDateTimeFormat? StandardFormat { get; set; }

        public string CustomFormat { get; set; }

        public object Convert(string value, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
            {
                return DBNull.Value;
            }
            var format = Format;
            return format == null ? DateTime.Parse(value, culture) : DateTime.ParseExact(value, format, culture);
        }

        /// <summary>
        /// Whether a date and time written in the standard format in the culture reads back as the
        /// same value: formats that drop the time or the seconds, or write names the culture can't
        /// read back exactly, can't.
        /// </summary>
        public bool CanRoundtripConvert(CultureInfo culture)
        {
            var format = Format;
            var sample = new DateTime(2001, 12, 31, 23, 59, 58);
            DateTime parsed;
            format = format ?? "G";
            return DateTime.TryParseExact(sample.ToString(format, culture), format, culture, DateTimeStyles.None, out parsed) && parsed == sample;
        }

        private string Format
        {
            get { return StandardFormat.HasValue ? StandardFormat.Value.AsString() : (string.IsNullOrEmpty(CustomFormat) ? null : CustomFormat); }
        }
    }
}
