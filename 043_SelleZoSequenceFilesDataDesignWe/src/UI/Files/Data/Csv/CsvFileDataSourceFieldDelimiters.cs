namespace SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Csv
{
    using SelleZo.Sequence.Files.Data.Design.Web.UI.Files.Data.Activities.Csv;

    /// <summary>
    /// The field delimiters editor of the CSV data source's properties page: the same editor (enabled
    /// state and delimiter list) as the CSV file writer's, under the name the data source page gives it.
    /// </summary>
    public class CsvFileDataSourceFieldDelimiters : CsvFileWriterFieldDelimiters
    {
    }
}
