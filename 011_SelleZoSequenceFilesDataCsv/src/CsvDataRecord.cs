/*
 * Exposes one parsed row of string values as a data record. A field name or field position is
 * first mapped through the field dictionary to that field's SourceIndex, and that index is then
 * used to read the row array.
 */
using System;
using System.Globalization;
using System.Text;

namespace SelleZo.Sequence.Files.Data.Csv
{
    class CsvDataRecord: StringDataRecord<CsvFieldDefinition>
    {
        private string[] values;

        public CsvDataRecord(string[] values, FieldsDictionary<CsvFieldDefinition> fields, CsvFieldToTypeKindConverterFactory converterFactory, CultureInfo culture, Encoding encoding)
            : base(fields, converterFactory, culture, encoding)
        {
            this.values = values;
        }

        public override int GetOrdinal(string name)
        {
            return Fields[name].SourceIndex;
        }

        public override string GetString(int i)
        {
            int index = Fields[i].SourceIndex;
            GuardIndex(index);
            return values[index];
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when a row is shorter than a field's SourceIndex
        /// needs. For example, a row with 3 values and SourceIndex 5 gives the message "index 5. 3
        /// values".
        /// </summary>
        private void GuardIndex(int i)
        {
            if (i >= values.Length)
            {
                throw new ArgumentOutOfRangeException("i", string.Format(CultureInfo.InvariantCulture, "index {0}. {1} value{2}", i, values.Length, values.Length > 1 ? "s" : string.Empty));
            }
        }
    }
}
