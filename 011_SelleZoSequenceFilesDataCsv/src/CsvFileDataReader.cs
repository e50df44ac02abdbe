/*
 * Reads delimited or fixed-width text through TextFieldParser, which the constructor configures
 * from a CsvFileDefinition. Each TryRead call consumes one parsed line and wraps its values in a
 * CsvDataRecord, or a TrimmedCsvDataRecord when values must be trimmed. When the file has a header
 * row, that row is skipped once, on the first read. Close and DisposeManaged both release the
 * parser, and a repeated call does nothing.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.VisualBasic.FileIO;

namespace SelleZo.Sequence.Files.Data.Csv
{
    class CsvFileDataReader: FileDataReader
    {
        private bool isClosed = false;
        private TextFieldParser fileParser;
        /// <summary>
        /// Starts as SkipFirstRow when headers are present. It replaces itself with DontSkip after
        /// its first run, so the header is consumed lazily, and only once.
        /// </summary>
        private Action skipAction;

        private readonly CsvFileDefinition properties;
        private readonly CsvFieldToTypeKindConverterFactory converterFactory;
        private readonly FieldsDictionary<CsvFieldDefinition> fieldsDictionary;
        private readonly Encoding encoding;
        private readonly CultureInfo culture;

        #region IDataReader members

        public override int Depth
        {
            get { return 0; }
        }

        public override bool IsClosed
        {
            get { return isClosed; }
        }

        public override int RecordsAffected
        {
            get { return 0; }
        }

        #endregion

        internal CsvFileDataReader(CsvFileDefinition properties, CsvFieldToTypeKindConverterFactory converterFactory, FieldsDictionary<CsvFieldDefinition> fieldsDictionary, Stream stream)
            : base(properties.Fields)
        {
            this.properties = properties;
            this.converterFactory = converterFactory;
            this.fieldsDictionary = fieldsDictionary;
            encoding = properties.Encoding;
            culture = properties.Culture;

            fileParser = new TextFieldParser(stream, encoding)
            {
                TextFieldType = ToFieldType(properties.FieldType),
                TrimWhiteSpace = properties.TrimWhiteSpaces,
                HasFieldsEnclosedInQuotes = properties.HasFieldsEnclosedInQuotes,
            };

            // Comment tokens are assigned only when at least one is given, so an empty array
            // leaves the parser's setting untouched.
            if (properties.CommentTokens != null && properties.CommentTokens.Length > 0)
            {
                fileParser.CommentTokens = properties.CommentTokens;
            }

            switch (properties.FieldType)
            {
                case CsvFieldType.Delimited:
                    fileParser.SetDelimiters(properties.FieldDelimiters.Select(d => d.ToString()).ToArray());
                    break;
                case CsvFieldType.FixedWidth:
                    // Widths are taken in the order of the Fields collection, not by SourceIndex.
                    // FieldWidth.Value throws InvalidOperationException if any field has no width.
                    fileParser.SetFieldWidths(properties.Fields.Select(f => f.FieldWidth.Value).ToArray());
                    break;
            }

            skipAction = properties.FirstRowContainsHeaders ? (Action)SkipFirstRow : DontSkip;
        }

        public override void Close()
        {
            // The flag makes Close idempotent: a second call does not touch the parser again.
            if (!isClosed)
            {
                isClosed = true;
                fileParser.Close();
            }
        }

        public override int GetOrdinal(string name)
        {
            return fieldsDictionary[name].SourceIndex;
        }

        public override string GetName(int i)
        {
            return fieldsDictionary[i].Name;
        }

        protected override bool TryRead(out IDataRecord nextRecord)
        {
            // Runs before the EndOfData check, so a file holding only a header row yields no
            // records.
            skipAction();

            if (fileParser.EndOfData)
            {
                nextRecord = null;
                return false;
            }
            else
            {
                // For example, the line "a,b" with delimiter "," yields ["a","b"].
                var fieldValues = fileParser.ReadFields(); // This is heavy
                nextRecord = ShouldTrimValues
                    ? new TrimmedCsvDataRecord(fieldValues, fieldsDictionary, converterFactory, culture, encoding)
                    : (IDataRecord)new CsvDataRecord(fieldValues, fieldsDictionary, converterFactory, culture, encoding);
                return true;
            }
        }

        private bool ShouldTrimValues
        {
            // Fixed-width values are always trimmed, because unused width is filled with padding
            // spaces.
            get { return properties.TrimWhiteSpaces || properties.FieldType == CsvFieldType.FixedWidth; }
        }

        private void SkipFirstRow()
        {
            // Guarded so that an empty file reaches EndOfData without an extra read.
            if (!fileParser.EndOfData) fileParser.ReadFields();
            skipAction = DontSkip;
        }

        private static void DontSkip()
        {
        }

        protected override void DisposeManaged()
        {
            // The field is cleared before disposing, so a repeated DisposeManaged call finds null
            // and does nothing.
            var parser = fileParser;
            fileParser = null;
            if (parser != null) parser.Dispose();
        }

        private static FieldType ToFieldType(CsvFieldType fieldType)
        {
            // This cast relies on CsvFieldType members sharing their numeric values with the
            // matching FieldType members.
            return (FieldType)fieldType;
        }
    }
}
