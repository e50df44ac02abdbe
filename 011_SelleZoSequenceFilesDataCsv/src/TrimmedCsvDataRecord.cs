/*
 * Builds a CSV record whose mapped field values lose surrounding whitespace before the base record
 * receives them.
 */
using System.Globalization;
using System.Text;

namespace SelleZo.Sequence.Files.Data.Csv
{
	internal class TrimmedCsvDataRecord : CsvDataRecord
	{
		public TrimmedCsvDataRecord(string[] values, FieldsDictionary<CsvFieldDefinition> fields, CsvFieldToTypeKindConverterFactory converterFactory, CultureInfo culture, Encoding encoding)
			: base(TrimValues(values, fields), fields, converterFactory, culture, encoding) { }

		/// <summary>
		/// Trims the caller's array in place; columns no field's SourceIndex names stay untouched,
		/// and a null mapped value would throw.
		/// </summary>
		private static string[] TrimValues(string[] values, FieldsDictionary<CsvFieldDefinition> fields)
		{
			foreach (var f in fields)
				values[f.SourceIndex] = TrimValue(values[f.SourceIndex]);
			return values;
		}

		private static string TrimValue(string value)
		{
			return value.Trim();
		}
	}
}
