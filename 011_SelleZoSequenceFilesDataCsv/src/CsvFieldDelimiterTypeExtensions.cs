namespace SelleZo.Sequence.Files.Data.Csv
{
    /// <summary>
    /// Provides methods for managing <see cref="CsvFieldDelimiterType"/> enumeration.
    /// </summary>
    public static class CsvFieldDelimiterTypeExtensions
    {
        /// <summary>
        /// Returns the string representation of the <see cref="CsvFieldDelimiterType"/> value.
        /// </summary>
        public static string AsString(this CsvFieldDelimiterType delimiterType)
        {
            // Predefined delimiter types carry their character as the enum value, so casting to
            // char gives the delimiter text; Other has no fixed character and yields an empty
            // string.
            return delimiterType == CsvFieldDelimiterType.Other
                ? string.Empty
                : ((char)delimiterType).ToString();
        }
    }
}
