namespace SelleZo.Sequence.Files.Data.Csv
{
	/// <summary>
	/// Delimited splits each record on a delimiter; FixedWidth cuts fields at fixed widths.
	/// </summary>
	public enum CsvFieldType
	{
		Delimited,
		FixedWidth,
		// The file data designer's (043) name.
		Fixed = FixedWidth
	}
}
