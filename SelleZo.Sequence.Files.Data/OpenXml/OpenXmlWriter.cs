using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace SelleZo.Sequence.Files.Data.OpenXml
{
    /// <summary>
    /// Writes the rows of a spreadsheet definition to one sheet of a new workbook: a header row of the
    /// field names when the definition says the first row holds them, then one row a record, each
    /// value as text in its field's column. Characters a cell can't hold are handled as the definition
    /// says. The workbook is written to the stream when the writer is disposed.
    /// </summary>
    sealed class OpenXmlWriter : IDataWriter
    {
        private readonly Stream stream;
        private readonly OpenXmlFileDefinition definition;
        private readonly ConvertersFactory<OpenXmlFieldDefinition, string> convertersFactory = new ConvertersFactory<OpenXmlFieldDefinition, string>();
        private FieldsDictionary<OpenXmlFieldDefinition> fields;
        private SpreadsheetDocument document;
        private SheetData sheetData;
        private SortedDictionary<int, string> row;
        private uint rowIndex;

        internal OpenXmlWriter(Stream stream, OpenXmlFileDefinition definition)
        {
            if (stream == null)
            {
                throw new ArgumentNullException(nameof(stream));
            }
            this.stream = stream;
            this.definition = definition;
        }

        public void BeginPage()
        {
            fields = new FieldsDictionary<OpenXmlFieldDefinition>(definition.Fields);
            convertersFactory.Init(fields, definition.Culture, new ValueToDefaultStringConverter(), null);
            if (document == null)
            {
                document = SpreadsheetDocument.Create(stream, DocumentFormat.OpenXml.SpreadsheetDocumentType.Workbook);
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var sheetPart = workbookPart.AddNewPart<WorksheetPart>();
                sheetData = new SheetData();
                sheetPart.Worksheet = new Worksheet(sheetData);
                var sheetName = string.IsNullOrEmpty(definition.SheetName) ? "Sheet1" : definition.SheetName;
                workbookPart.Workbook.AppendChild(new Sheets()).Append(new Sheet { Id = workbookPart.GetIdOfPart(sheetPart), SheetId = 1, Name = sheetName });
            }
            if (definition.FirstRowContainsHeaders && rowIndex == 0)
            {
                BeginRow();
                foreach (var field in fields)
                {
                    row[field.SourceIndex] = field.Name;
                }
                EndRow();
            }
        }

        public void BeginRow()
        {
            row = new SortedDictionary<int, string>();
        }

        public void Write(string fieldName, object value)
        {
            OpenXmlFieldDefinition field;
            if (!fields.TryGetField(fieldName, out field))
            {
                throw new ArgumentException($"Field with name '{fieldName}' doesn't exist", nameof(fieldName));
            }
            row[field.SourceIndex] = convertersFactory.Convert(value, field);
        }

        /// <summary>
        /// Adds the row's cells in column order, as a sheet keeps them.
        /// </summary>
        public void EndRow()
        {
            rowIndex++;
            var sheetRow = new Row { RowIndex = rowIndex };
            foreach (var cell in row.Where(c => c.Value != null))
            {
                sheetRow.Append(new Cell
                {
                    CellReference = OpenXmlFileDefinition.ColumnName(cell.Key) + rowIndex,
                    DataType = CellValues.InlineString,
                    InlineString = new InlineString(new Text(CellText(cell.Value)) { Space = DocumentFormat.OpenXml.SpaceProcessingModeValues.Preserve })
                });
            }
            sheetData.Append(sheetRow);
        }

        public void EndPage()
        {
        }

        public void Flush()
        {
            stream.Flush();
        }

        /// <summary>
        /// The text as a cell can hold it: each character XML can't carry is removed, replaced by
        /// '?' or refused, as the definition's invalid-character handling says.
        /// </summary>
        private string CellText(string value)
        {
            if (value.All(XmlConvert.IsXmlChar))
            {
                return value;
            }
            switch (definition.InvalidCharacterHandling)
            {
                case InvalidCharacterHandlingMethod.Throw:
                    throw new ArgumentException($"The value '{value}' holds a character a spreadsheet cell can't hold.");
                case InvalidCharacterHandlingMethod.Replace:
                    return new string(value.Select(c => XmlConvert.IsXmlChar(c) ? c : '?').ToArray());
                default:
                    return new string(value.Where(XmlConvert.IsXmlChar).ToArray());
            }
        }

        public void Dispose()
        {
            if (document != null)
            {
                document.Dispose();
                document = null;
                stream.Flush();
            }
        }
    }
}
