/*
 * Writes rows of already converted strings to the stream as encoded text. The constructor chooses
 * a pair of per-value actions for delimited or fixed-width output. BeginPage must run before
 * BeginRow, and each BeginRow resets the value action so that the first value of a row is handled
 * differently. Rows are separated by a newline written at the start of every row except the first.
 */
using System;
using System.IO;
using System.Linq;

namespace SelleZo.Sequence.Files.Data.Csv
{
    class CsvRawWriter : FileWriter<CsvFileDefinition, string>
    {
        /// <summary>
        /// Delimited mode swaps this from the first-value action to the append action after the
        /// row's first value.
        /// </summary>
        private Action<string, string> writeNextValueAction;
        private Action beginRowAction;
        private readonly DefinedActions definedActions;
        private readonly FieldsDictionary<CsvFieldDefinition> fieldsDictionary;

        private class DefinedActions
        {
            public Action<string, string> WriteFirstValueToRow { get; set; }
            public Action<string, string> AppendValueToRow { get; set; }
        }
        
        internal CsvRawWriter(Stream stream, CsvFileDefinition fileDefinition)
            : base(stream, fileDefinition)
        {
            if (fileDefinition == null)
            {
                throw new ArgumentNullException(nameof(fileDefinition));
            }
            if (fileDefinition.Fields == null)
            {
                throw new ArgumentException($"{nameof(FileDefinition)}.{nameof(FileDefinition.Fields)} is null");
            }
            if (fileDefinition.Fields.Count == 0)
            {
                throw new ArgumentException($"{nameof(FileDefinition)}.{nameof(FileDefinition.Fields)} is empty");
            }

            switch (fileDefinition.FieldType)
            {
                case CsvFieldType.Delimited:
                    definedActions = new DefinedActions()
                    {
                        WriteFirstValueToRow = WriteFirstDelimitedValueToRow,
                        AppendValueToRow = AppendDelimitedValueToRow,
                    };
                    break;
                case CsvFieldType.FixedWidth:
                    if (fileDefinition.Fields.Any(f => !f.FieldWidth.HasValue))
                    {
                        throw new ArgumentException("Not all field definitions define field width.");
                    }
                    definedActions = new DefinedActions()
                    {
                        WriteFirstValueToRow = WriteFixedWidthValueToRow,
                        AppendValueToRow = WriteFixedWidthValueToRow,
                    };
                    // Built only for fixed width, because the delimited actions never look up a
                    // field.
                    fieldsDictionary = new FieldsDictionary<CsvFieldDefinition>(fileDefinition.Fields);
                    break;
            }
        }

        public override void BeginPage()
        {
            // beginRowAction stays null until this runs, so BeginRow must come after BeginPage.
            beginRowAction = BeginFirstRow;
        }

        public override void BeginRow()
        {
            writeNextValueAction = definedActions.WriteFirstValueToRow;
            // The newline is written before the row, not after it, so the output has no trailing
            // newline.
            beginRowAction();
        }

        public override void EndRow()
        {
            // IMPLEMENTATION NOTES: Actually nothing should happen here, but BeginRow usually is called before the cursor has been adjusted to the new position
        }

        protected override void Write(string name, string value)
        {
            writeNextValueAction(name, value);
        }

        public override void EndPage()
        {
        }

        private void BeginFirstRow()
        {
            beginRowAction = BeginNextRow;
        }

        private void BeginNextRow()
        {
            WriteValue(Environment.NewLine);
        }

        private void WriteFixedWidthValueToRow(string name, string value)
        {
            var field = fieldsDictionary[name];
            // Pads the value on the right to the field width: width 5 and "ab" give "ab   ".
            // Composite alignment does not truncate, so "abcdefg" is written whole.
            var text = string.Format(FileDefinition.Culture, "{0, -" + field.FieldWidth.Value + "}", value);
            WriteValue(text);
        }

        private void WriteFirstDelimitedValueToRow(string name, string value)
        {
            WriteValue(value);
            writeNextValueAction = definedActions.AppendValueToRow;
        }

        private void AppendDelimitedValueToRow(string name, string value)
        {
            // Only the first configured delimiter is written, even when several are defined.
            WriteValue(FileDefinition.FieldDelimiters[0].ToString());
            WriteValue(value);
        }

        private void WriteValue(string value)
        {
            // A null value writes nothing. In delimited mode the delimiter is still written, so
            // the field comes out empty.
            if(value != null)
            { 
                var bytes = FileDefinition.Encoding.GetBytes(value);
                Stream.Write(bytes, 0, bytes.Length);
            }
        }
    }
}
