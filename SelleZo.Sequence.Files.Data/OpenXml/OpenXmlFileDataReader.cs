/*
 * Reads spreadsheet rows from an OpenXML workbook stream as records. The constructor opens the
 * document read-only and picks the sheet. It keeps a single row enumerator, already moved past the
 * header row when there is one. Each Read advances that enumerator and turns the row's cells into
 * a map from column index to text. Fields are looked up by their SourceIndex, so ordinals are
 * column indexes, and values are converted per field through the shared Converter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SelleZo.Sequence.Files.Data.OpenXml
{
    /// <summary>
    /// Reads the rows of the definition's sheet (the first sheet when it names none), skipping the
    /// header row when the definition says the first row holds one; a field's value is the text of
    /// the cell in its column, converted to the field's type.
    /// </summary>
    sealed class OpenXmlFileDataReader : FileDataReader
    {
        private readonly FieldsDictionary<OpenXmlFieldDefinition> fields;
        private readonly Converter converter;
        private readonly CultureInfo culture;
        private readonly SharedStringTable sharedStrings;
        private SpreadsheetDocument document;
        private IEnumerator<Row> rows;

        internal OpenXmlFileDataReader(OpenXmlFileDefinition definition, Stream stream)
            : base(definition.Fields)
        {
            // Keyed by SourceIndex, not by position. With fields at source indexes 2 and 5,
            // GetName(5) finds a field and GetName(0) throws.
            fields = new FieldsDictionary<OpenXmlFieldDefinition>(definition.Fields, field => field.SourceIndex);
            converter = new Converter(fields);
            culture = definition.Culture;
            document = SpreadsheetDocument.Open(stream, false);
            var workbookPart = document.WorkbookPart;
            var sheet = workbookPart.Workbook.Descendants<Sheet>()
                .FirstOrDefault(s => string.IsNullOrEmpty(definition.SheetName) || s.Name == definition.SheetName);
            if (sheet == null)
            {
                throw new InvalidOperationException($"The workbook has no sheet named '{definition.SheetName}'.");
            }
            // Null when the workbook has no shared string part. Shared-string cells then yield
            // their raw index text.
            sharedStrings = workbookPart.SharedStringTablePart?.SharedStringTable;
            rows = ((WorksheetPart)workbookPart.GetPartById(sheet.Id)).Worksheet.Descendants<Row>().GetEnumerator();
            if (definition.FirstRowContainsHeaders)
            {
                // Skips the header row. The MoveNext result is ignored, so an empty sheet simply
                // yields no records.
                rows.MoveNext();
            }
        }

        public override int Depth
        {
            get { return 0; }
        }

        public override bool IsClosed
        {
            // Close disposes the document and sets it to null, and that null is what makes the
            // reader report itself closed.
            get { return document == null; }
        }

        public override int RecordsAffected
        {
            get { return 0; }
        }

        public override void Close()
        {
            if (document != null)
            {
                document.Dispose();
                document = null;
            }
        }

        public override int GetOrdinal(string name)
        {
            return fields[name].SourceIndex;
        }

        public override string GetName(int i)
        {
            return fields[i].Name;
        }

        protected override bool TryRead(out IDataRecord nextRecord)
        {
            if (!rows.MoveNext())
            {
                nextRecord = null;
                return false;
            }
            // Cells absent from the row get no entry, so their fields read as null text.
            var values = rows.Current.Elements<Cell>().ToDictionary(cell => OpenXmlFileDefinition.ColumnIndex(cell.CellReference), CellText);
            nextRecord = new Record(values, fields, converter, culture);
            return true;
        }

        private string CellText(Cell cell)
        {
            // Inline strings carry their text inside the cell.
            if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
            {
                return cell.InlineString?.InnerText;
            }
            var text = cell.CellValue?.Text;
            // For shared strings, the stored value is an index into the workbook's table, parsed
            // with the invariant culture. Every other cell returns its stored value text
            // unchanged.
            if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString && text != null && sharedStrings != null)
            {
                // Example: a shared-string cell whose value text is "3" returns the text of the
                // fourth item in the table.
                return sharedStrings.Elements<SharedStringItem>().ElementAt(int.Parse(text, CultureInfo.InvariantCulture)).InnerText;
            }
            return text;
        }

        private sealed class Record : StringDataRecord<OpenXmlFieldDefinition>
        {
            private readonly IDictionary<int, string> values;

            public Record(IDictionary<int, string> values, FieldsDictionary<OpenXmlFieldDefinition> fields, Converter converter, CultureInfo culture)
                : base(fields, converter, culture, null)
            {
                this.values = values;
            }

            public override int GetOrdinal(string name)
            {
                return Fields[name].SourceIndex;
            }

            public override string GetString(int i)
            {
                string value;
                // Finds the field by its column index, then the cell text in that column. A
                // missing cell gives null, which GetValue turns into DBNull.
                return values.TryGetValue(Fields[i].SourceIndex, out value) ? value : null;
            }
        }

        private sealed class Converter : StringToFieldTypeKindConverterFactory<OpenXmlFieldDefinition>
        {
            public Converter(FieldsDictionary<OpenXmlFieldDefinition> fields)
                : base(fields)
            {
            }

            protected override Func<string, CultureInfo, object> GetDefaultConverter(OpenXmlFieldDefinition field)
            {
                // The default conversion depends only on the field's FieldType and the culture
                // passed in by the record.
                return (value, culture) => StringToTypeDefaultConverter.ConvertValue(value, field.FieldType, culture);
            }
        }
    }
}
