using System;
using System.Globalization;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// The standard forms of a time of day in a file: the culture's long time (hours, minutes,
    /// seconds), its short time (hours, minutes), or the full constant form with fractions.
    /// </summary>
    public enum StandardTimeSpanFormat
    {
        FullTimeSpanFormat,
        LongTime,
        ShortTime
    }

    /// <summary>
    /// The format strings behind the standard date and time forms, as the file data designer shows them.
    /// </summary>
    public static class StandardFormatExtensions
    {
        /// <summary>
        /// The culture's pattern the standard date and time form stands for (e.g. "M/d/yyyy" for ShortDate).
        /// </summary>
        public static string GetRealFormat(this StandardDateTimeFormat format, DateTimeFormatInfo formatInfo)
        {
            switch (format)
            {
                case StandardDateTimeFormat.ShortDate:
                    return formatInfo.ShortDatePattern;
                case StandardDateTimeFormat.LongDate:
                    return formatInfo.LongDatePattern;
                case StandardDateTimeFormat.ShortDateShortTime:
                    return formatInfo.ShortDatePattern + " " + formatInfo.ShortTimePattern;
                case StandardDateTimeFormat.GeneralDateTime:
                    return formatInfo.ShortDatePattern + " " + formatInfo.LongTimePattern;
                case StandardDateTimeFormat.FullDateTime:
                    return formatInfo.FullDateTimePattern;
                case StandardDateTimeFormat.SortableDateTime:
                    return formatInfo.SortableDateTimePattern;
                case StandardDateTimeFormat.InvariantDateTimeFormat:
                    return "yyyy-MM-ddTHH:mm:ss.fffffffK";
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        public static string AsString(this StandardTimeSpanFormat format)
        {
            switch (format)
            {
                case StandardTimeSpanFormat.FullTimeSpanFormat:
                    return "c";
                case StandardTimeSpanFormat.LongTime:
                    return @"hh\:mm\:ss";
                case StandardTimeSpanFormat.ShortTime:
                    return @"hh\:mm";
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        public static string GetRealFormat(this StandardTimeSpanFormat format)
        {
            switch (format)
            {
                case StandardTimeSpanFormat.FullTimeSpanFormat:
                    return "[-][d.]hh:mm:ss[.fffffff]";
                case StandardTimeSpanFormat.LongTime:
                    return "hh:mm:ss";
                case StandardTimeSpanFormat.ShortTime:
                    return "hh:mm";
                default:
                    throw new ArgumentOutOfRangeException(nameof(format), format, null);
            }
        }

        /// <summary>
        /// What a field's converter from the file's text does, in words the designer shows next to the field.
        /// </summary>
        public static string GetDescription<T>(this IFromFieldValueConverter<T> converter, CultureInfo culture)
        {
            return DescribeConverter(converter, culture);
        }

        /// <summary>
        /// What a field's converter to the file's text does, in words the designer shows next to the field.
        /// </summary>
        public static string GetDescription<T>(this IToFieldValueConverter<T> converter, CultureInfo culture)
        {
            return DescribeConverter(converter, culture);
        }

        private static string DescribeConverter(object converter, CultureInfo culture)
        {
            var formatInfo = (culture ?? CultureInfo.InvariantCulture).DateTimeFormat;
            var fromDate = converter as StringToDateTimeConverter;
            if (fromDate != null)
            {
                return fromDate.StandardFormat.HasValue ? fromDate.StandardFormat.Value.GetRealFormat(formatInfo) : fromDate.CustomFormat;
            }
            var toDate = converter as DateTimeToStringConverter;
            if (toDate != null)
            {
                return toDate.StandardFormat.HasValue ? toDate.StandardFormat.Value.GetRealFormat(formatInfo) : toDate.CustomFormat;
            }
            var fromTime = converter as StringToTimeSpanConverter;
            if (fromTime != null)
            {
                return fromTime.StandardFormat.HasValue ? fromTime.StandardFormat.Value.GetRealFormat() : fromTime.CustomFormat;
            }
            var toTime = converter as TimeSpanToStringConverter;
            if (toTime != null)
            {
                return toTime.StandardFormat.HasValue ? toTime.StandardFormat.Value.GetRealFormat() : toTime.CustomFormat;
            }
            var fromBoolean = converter as StringToBooleanConverter;
            if (fromBoolean != null)
            {
                return fromBoolean.TrueValue + "/" + fromBoolean.FalseValue;
            }
            var toBoolean = converter as BooleanToStringConverter;
            if (toBoolean != null)
            {
                return toBoolean.TrueValue + "/" + toBoolean.FalseValue;
            }
            return converter != null ? converter.ToString() : null;
        }
    }

    /// <summary>
    /// Writes a date and time field in a standard form of the file's culture or in a custom format.
    /// </summary>
    [Serializable]
    public class DateTimeToStringConverter : IToFieldValueConverter<string>
    {
        public StandardDateTimeFormat? StandardFormat { get; set; }

        public string CustomFormat { get; set; }

        public string Convert(object value, CultureInfo culture)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            var format = StandardFormat.HasValue ? StandardFormat.Value.AsString() : (string.IsNullOrEmpty(CustomFormat) ? "G" : CustomFormat);
            return System.Convert.ToDateTime(value, culture).ToString(format, culture);
        }

        public string Convert(object value, FieldTypeKind fieldType, CultureInfo culture)
        {
            return Convert(value, culture);
        }
    }

    /// <summary>
    /// Reads a time of day field in a standard form or in a custom format.
    /// </summary>
    [Serializable]
    public class StringToTimeSpanConverter : IFromFieldValueConverter<string>
    {
        public StandardTimeSpanFormat? StandardFormat { get; set; }

        public string CustomFormat { get; set; }

        public object Convert(string value, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
            {
                return DBNull.Value;
            }
            if (StandardFormat.HasValue)
            {
                return TimeSpan.ParseExact(value, StandardFormat.Value.AsString(), culture);
            }
            if (!string.IsNullOrEmpty(CustomFormat))
            {
                // A custom format is a date and time pattern (e.g. "h:mm:ss tt"); its time of day is the value.
                return DateTime.ParseExact(value, CustomFormat, culture).TimeOfDay;
            }
            return TimeSpan.Parse(value, culture);
        }
    }

    /// <summary>
    /// Writes a time of day field in a standard form or in a custom format.
    /// </summary>
    [Serializable]
    public class TimeSpanToStringConverter : IToFieldValueConverter<string>
    {
        public StandardTimeSpanFormat? StandardFormat { get; set; }

        public string CustomFormat { get; set; }

        public string Convert(object value, CultureInfo culture)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            var time = value is DateTime ? ((DateTime)value).TimeOfDay : (TimeSpan)value;
            if (StandardFormat.HasValue)
            {
                return time.ToString(StandardFormat.Value.AsString(), culture);
            }
            if (!string.IsNullOrEmpty(CustomFormat))
            {
                return DateTime.MinValue.Add(time).ToString(CustomFormat, culture);
            }
            return time.ToString("c", culture);
        }

        public string Convert(object value, FieldTypeKind fieldType, CultureInfo culture)
        {
            return Convert(value, culture);
        }
    }

    /// <summary>
    /// Reads a true/false field whose file holds its own words for true and false.
    /// </summary>
    [Serializable]
    public class StringToBooleanConverter : IFromFieldValueConverter<string>
    {
        public string TrueValue { get; set; }

        public string FalseValue { get; set; }

        public bool IgnoreCase { get; set; }

        public object Convert(string value, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(value))
            {
                return DBNull.Value;
            }
            var comparison = IgnoreCase ? StringComparison.CurrentCultureIgnoreCase : StringComparison.CurrentCulture;
            if (string.Equals(value, TrueValue, comparison))
            {
                return true;
            }
            if (string.Equals(value, FalseValue, comparison))
            {
                return false;
            }
            throw new FormatException("'" + value + "' is neither '" + TrueValue + "' nor '" + FalseValue + "'.");
        }
    }

    /// <summary>
    /// Writes a true/false field with the file's own words for true and false.
    /// </summary>
    [Serializable]
    public class BooleanToStringConverter : IToFieldValueConverter<string>
    {
        public string TrueValue { get; set; }

        public string FalseValue { get; set; }

        public string Convert(object value, CultureInfo culture)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }
            return System.Convert.ToBoolean(value, culture) ? TrueValue : FalseValue;
        }
    }
}
