/*
 * Supplies the default string-to-value conversion for CSV fields, used when a field has no
 * converter of its own.
 */
using System;
using System.Globalization;

namespace SelleZo.Sequence.Files.Data.Csv
{
    class CsvFieldToTypeKindConverterFactory: StringToFieldTypeKindConverterFactory<CsvFieldDefinition>
    {
        public CsvFieldToTypeKindConverterFactory(FieldsDictionary<CsvFieldDefinition> fields)
            : base(fields)
        {
        }

        override protected Func<string, CultureInfo, object> GetDefaultConverter(CsvFieldDefinition field)
        {
            // The lambda captures the field, so each field converts by its own FieldType, using
            // the culture supplied at the time of the call.
            return (value, culture) => StringToTypeDefaultConverter.ConvertValue(value, field.FieldType, culture);
        }
    }
}
