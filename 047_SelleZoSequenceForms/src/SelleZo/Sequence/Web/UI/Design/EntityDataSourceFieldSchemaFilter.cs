namespace SelleZo.Sequence.Web.UI.Design
{
    /// <summary>
    /// Represents a callback function to filter data source field schema.
    /// </summary>
    /// <param name="field">The data source field schema to decide whether to include.</param>
    /// <returns>True to include; otherwise, false.</returns>
    public delegate bool EntityDataSourceFieldSchemaFilter(IEntityDataSourceFieldSchema field);
}
