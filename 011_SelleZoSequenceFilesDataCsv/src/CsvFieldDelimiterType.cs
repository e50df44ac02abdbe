/*
 * Delimiter choices: each value is the delimiter's character code; Other is -1.
 */
namespace SelleZo.Sequence.Files.Data.Csv
{
	public enum CsvFieldDelimiterType
	{
		Other = -1,
		Space = ' ',
		Tab = '\x9',
		Comma = ',',
		Semicolon = ';'
	}
}
