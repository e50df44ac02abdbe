/*
 * Converts typed values to strings and passes them to a CsvRawWriter. BeginPage builds the field
 * dictionary, initializes the converters for the current fields and writes the header row when one
 * is configured. Write looks up the field, converts the value and forwards the text. In delimited
 * mode each field's converter is wrapped with quoting only when its output could contain the
 * separator, judged by the field's own converter or by its type and the culture. Fixed-width
 * output is never quoted.
 */
using System;
using System.Globalization;
using System.Text;

namespace SelleZo.Sequence.Files.Data.Csv
{
    class CsvWriter : IDataWriter
    {
        const char quote = '\"';
        bool disposed = false;

        private readonly string separator;
        private readonly CultureInfo culture;
        private readonly CsvRawWriter writer;
        private readonly ConvertersFactory<CsvFieldDefinition, string> convertersFactory;
        private readonly ConvertDelegateWrapper<CsvFieldDefinition, string> convertValueDelegateWrapper;

        /// <summary>
        /// Set by BeginPage, which must run before Write.
        /// </summary>
        private FieldsDictionary<CsvFieldDefinition> fields;

        internal CsvWriter(CsvRawWriter writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException(nameof(writer));
            }

            this.writer = writer;
            culture = writer.FileDefinition.Culture;

            switch (writer.FileDefinition.FieldType)
            {
                case CsvFieldType.Delimited:
                    // The separator comes from the first delimiter, the same one CsvRawWriter
                    // appends between values.
                    separator = writer.FileDefinition.FieldDelimiters[0].ToString();
                    convertValueDelegateWrapper = WrapWithQuotesConverter;
                    break;
                case CsvFieldType.FixedWidth:
                    // Fixed width passes every converter through unchanged, so no value is quoted.
                    convertValueDelegateWrapper = (field, convertDelegate) => convertDelegate;
                    break;
            }
            convertersFactory = new ConvertersFactory<CsvFieldDefinition, string>();
        }

        public void BeginPage()
        {
            var _fields = writer.FileDefinition.Fields;
            // Rebuilt on every page, so changes to the Fields collection are picked up.
            fields = new FieldsDictionary<CsvFieldDefinition>(_fields);
            convertersFactory.Init(fields, culture, new ValueToDefaultStringConverter(), convertValueDelegateWrapper);
            writer.BeginPage();

            // headers
            if (writer.FileDefinition.FirstRowContainsHeaders)
            {
                writer.BeginRow();
                foreach (var field in _fields)
                {
                    // Header names go straight to the raw writer without conversion, so they are
                    // never quoted.
                    writer.Write(field.Name, field.Name);
                }
                writer.EndRow();
            }
        }

        public void BeginRow()
        {
            writer.BeginRow();
        }

        public void EndPage()
        {
            writer.EndPage();
        }

        public void EndRow()
        {
            writer.EndRow();
        }

        public void Write(string fieldName, object value)
        {
            if(String.IsNullOrEmpty(fieldName))
            {
                // An empty name also raises ArgumentNullException.
                throw new ArgumentNullException(nameof(fieldName));
            }

            CsvFieldDefinition field;
            if(!fields.TryGetField(fieldName, out field))
            {
                throw new ArgumentException($"Field with name '{fieldName}' doesn't exist", nameof(fieldName));
            }

            var actualValue = convertersFactory.Convert(value, field);
            writer.Write(fieldName, actualValue);
        }

        public void Flush()
        {
            writer.Flush();
        }

        private ConvertDelegate<string> WrapWithQuotesConverter(CsvFieldDefinition item, ConvertDelegate<string> convertDelegate)
        {
            // A converter that implements IFormattedOutputPredictor decides for itself. Otherwise
            // the field type and culture decide.
            var shouldWrap = item.ToConverter is IFormattedOutputPredictor predictor
                        ? predictor.FormattedOutputMightContain(separator, culture)
                        : ShouldWrapWithQuotesForDefaultCalculator(item.FieldType);

            return shouldWrap
                ? value => WrapInQuotesIfNeeded(convertDelegate(value))
                : convertDelegate;
        }

        private bool ShouldWrapWithQuotesForDefaultCalculator(FieldTypeKind fieldTypeKind)
        {
            switch (fieldTypeKind)
            {
                case FieldTypeKind.Bool:
                    return false;
                case FieldTypeKind.DateTime:
                    // For example, with separator "/" and a culture whose date separator is "/",
                    // DateTime values are wrapped.
                    return culture.CultureContainsDateSymbol(separator) || culture.CultureContainsTimeSymbol(separator);
                case FieldTypeKind.Date:
                    return culture.CultureContainsDateSymbol(separator);
                case FieldTypeKind.Time:
                    return culture.CultureContainsTimeSymbol(separator);
                case FieldTypeKind.Guid:
                    return GuidToStringConverter.FormattedDefaultOutputMightContain(separator);
                case FieldTypeKind.Char:
                    // Any single-character separator could equal the char value, so such fields
                    // are always checked.
                    return separator.Length == 1;
                case FieldTypeKind.Byte:
                    return ByteToStringValueConverter.DefaultOutputMightContain(separator, culture);
                case FieldTypeKind.Int16:
                    return Int16ToStringValueConverter.DefaultOutputMightContain(separator, culture);
                case FieldTypeKind.Int32:
                    return Int32ToStringValueConverter.DefaultOutputMightContain(separator, culture);
                case FieldTypeKind.Int64:
                    return Int64ToStringValueConverter.DefaultOutputMightContain(separator, culture);
                case FieldTypeKind.Single:
                case FieldTypeKind.Double:
                case FieldTypeKind.Decimal:
                    return culture.CultureContainsNumericSymbol(separator);
                case FieldTypeKind.Auto:
                default:
                    // Auto and unlisted kinds are always wrapped, because their text cannot be
                    // predicted.
                    return true;
            }
        }

        private string WrapInQuotesIfNeeded(string value)
        {
            // Values containing the separator are quoted too: with separator ",", 1,5 becomes
            // "1,5". A value with inner quotes but no separator, and not wrapped, is left as it
            // is.
            if (String.IsNullOrEmpty(value)) return value;
            // A value already wrapped in quotes is quoted again with inner quotes doubled,
            // e.g. "a" becomes """a""", so reading it back keeps the original quotes.
            return IsWrappedInQuotes(value) || ContainsSeparator(value)
                ? quote + value.Replace(quote.ToString(), new string(quote, 2)) + quote
                : value;
        }

        private static bool IsWrappedInQuotes(string value)
        {
            // A lone quote character is not treated as wrapped.
            if (value.Length < 2) return false;
            return value[0] == quote && value[value.Length - 1] == quote;
        }

        private bool ContainsSeparator(string source)
        {
            return source.IndexOf(separator, StringComparison.Ordinal) >= 0;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // The raw writer is disposed only on an explicit Dispose, and only once.
                    writer.Dispose();
                }

                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }
    }
}
