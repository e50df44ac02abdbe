/*
 * Two ways a CSV field's position can be described: delimited or fixed width.
 */
namespace SelleZo.Sequence.Files.Data.Csv
{
	public enum CsvFieldType
	{
		Delimited,
		FixedWidth
	}
}
