using System;
using System.Globalization;

namespace SelleZo.Sequence.Files.Data
{
    /// <summary>
    /// Turns a text value of a file into a value of the field's type, in the file's culture. An
    /// empty text is no value (DBNull) unless the field keeps text as it is (Auto).
    /// </summary>
    public static class StringToTypeDefaultConverter
    {
        public static object ConvertValue(string value, FieldTypeKind fieldType, CultureInfo culture)
        {
            if (fieldType == FieldTypeKind.Auto || fieldType == FieldTypeKind.String || fieldType == FieldTypeKind.Unknown)
            {
                return value;
            }
            if (string.IsNullOrEmpty(value))
            {
                return DBNull.Value;
            }

            switch (fieldType)
            {
                case FieldTypeKind.Bool:
                    return bool.Parse(value);
                case FieldTypeKind.Char:
                    return char.Parse(value);
                case FieldTypeKind.Byte:
                    return byte.Parse(value, culture);
                case FieldTypeKind.Int16:
                    return short.Parse(value, culture);
                case FieldTypeKind.Int32:
                    return int.Parse(value, culture);
                case FieldTypeKind.Int64:
                    return long.Parse(value, culture);
                case FieldTypeKind.Single:
                    return float.Parse(value, culture);
                case FieldTypeKind.Double:
                    return double.Parse(value, culture);
                case FieldTypeKind.Decimal:
                    return decimal.Parse(value, culture);
                case FieldTypeKind.DateTime:
                    return DateTime.Parse(value, culture);
                case FieldTypeKind.Date:
                    return DateTime.Parse(value, culture).Date;
                case FieldTypeKind.Time:
                    return DateTime.Parse(value, culture, DateTimeStyles.NoCurrentDateDefault).TimeOfDay;
                case FieldTypeKind.Guid:
                    return Guid.Parse(value);
                case FieldTypeKind.Currency:
                    return decimal.Parse(value, NumberStyles.Currency, culture);
                case FieldTypeKind.Number:
                    return decimal.Parse(value, NumberStyles.Number, culture);
                case FieldTypeKind.File:
                    return System.Convert.FromBase64String(value);
                default:
                    throw new ArgumentOutOfRangeException(nameof(fieldType), fieldType, null);
            }
        }
    }

    /// <summary>
    /// Writes a field value as text by the field's type, in the file's culture: dates in the
    /// culture's short date pattern, times in its long time pattern, both for date and time,
    /// numbers in their general form. No value (null, DBNull) is no text.
    /// </summary>
    public class ValueToDefaultStringConverter : IDefaultToFieldValueConverter<string>
    {
        public string Convert(object value, FieldTypeKind fieldType, CultureInfo culture)
        {
            if (value == null || value is DBNull)
            {
                return null;
            }

            switch (fieldType)
            {
                case FieldTypeKind.DateTime:
                    return Format(value, "G", culture);
                case FieldTypeKind.Date:
                    return Format(value, "d", culture);
                case FieldTypeKind.Time:
                    return value is TimeSpan ? ((TimeSpan)value).ToString("g", culture) : Format(value, "T", culture);
                case FieldTypeKind.File:
                    return value is byte[] ? System.Convert.ToBase64String((byte[])value) : System.Convert.ToString(value, culture);
                default:
                    return System.Convert.ToString(value, culture);
            }
        }

        private static string Format(object value, string format, CultureInfo culture)
        {
            var formattable = value as IFormattable;
            return formattable != null ? formattable.ToString(format, culture) : System.Convert.ToString(value, culture);
        }
    }

    /// <summary>
    /// What the culture's default date, time and number texts are made of, to tell whether such a
    /// text might contain a separator.
    /// </summary>
    public static class CultureInfoExtensions
    {
        private const string Digits = "0123456789";

        public static bool CultureContainsDateSymbol(this CultureInfo culture, string text)
        {
            var format = culture.DateTimeFormat;
            var symbols = Digits + format.DateSeparator + Literals(format.ShortDatePattern);
            if (format.ShortDatePattern.Contains("MMM"))
            {
                symbols += string.Concat(format.AbbreviatedMonthNames) + string.Concat(format.MonthNames);
            }
            return MightContain(symbols, text);
        }

        public static bool CultureContainsTimeSymbol(this CultureInfo culture, string text)
        {
            var format = culture.DateTimeFormat;
            var symbols = Digits + format.TimeSeparator + Literals(format.LongTimePattern) + format.AMDesignator + format.PMDesignator;
            return MightContain(symbols, text);
        }

        public static bool CultureContainsNumericSymbol(this CultureInfo culture, string text)
        {
            var format = culture.NumberFormat;
            var symbols = Digits + format.NumberDecimalSeparator + format.NegativeSign + format.PositiveSign + "E" + format.NaNSymbol + format.PositiveInfinitySymbol + format.NegativeInfinitySymbol;
            return MightContain(symbols, text);
        }

        /// <summary>
        /// The characters of a pattern that are written as they stand (not format letters).
        /// </summary>
        private static string Literals(string pattern)
        {
            var literals = string.Empty;
            foreach (var c in pattern)
            {
                if (!char.IsLetter(c) && c != '\'' && c != '"' && c != '\\')
                {
                    literals += c;
                }
            }
            return literals;
        }

        /// <summary>
        /// A text made only of the given symbols might contain <paramref name="text"/> when every
        /// character of it is one of them.
        /// </summary>
        internal static bool MightContain(string symbols, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }
            foreach (var c in text)
            {
                if (symbols.IndexOf(c) < 0)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// What a GUID's default text (format "D") is made of.
    /// </summary>
    public static class GuidToStringConverter
    {
        public static bool FormattedDefaultOutputMightContain(string text)
        {
            return CultureInfoExtensions.MightContain("0123456789abcdef-", text);
        }
    }

    /// <summary>
    /// What a byte's default text is made of.
    /// </summary>
    public static class ByteToStringValueConverter
    {
        public static bool DefaultOutputMightContain(string text, CultureInfo culture)
        {
            return CultureInfoExtensions.MightContain("0123456789", text);
        }
    }

    /// <summary>
    /// What a 16-bit integer's default text is made of.
    /// </summary>
    public static class Int16ToStringValueConverter
    {
        public static bool DefaultOutputMightContain(string text, CultureInfo culture)
        {
            return CultureInfoExtensions.MightContain("0123456789" + culture.NumberFormat.NegativeSign, text);
        }
    }

    /// <summary>
    /// What a 32-bit integer's default text is made of.
    /// </summary>
    public static class Int32ToStringValueConverter
    {
        public static bool DefaultOutputMightContain(string text, CultureInfo culture)
        {
            return CultureInfoExtensions.MightContain("0123456789" + culture.NumberFormat.NegativeSign, text);
        }
    }

    /// <summary>
    /// What a 64-bit integer's default text is made of.
    /// </summary>
    public static class Int64ToStringValueConverter
    {
        public static bool DefaultOutputMightContain(string text, CultureInfo culture)
        {
            return CultureInfoExtensions.MightContain("0123456789" + culture.NumberFormat.NegativeSign, text);
        }
    }
}
