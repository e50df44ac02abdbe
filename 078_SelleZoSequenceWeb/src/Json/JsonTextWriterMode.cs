namespace SelleZo.Sequence.Web.Json
{
    /// <summary>
    /// Selects whether output is strict JSON or JavaScript syntax.
    /// </summary>
    public enum JsonTextWriterMode
    {
        Json,
        JavaScript,

        /// <summary>
        /// Script for TabularJsonTextWriter.WriteTable (rows plus a types table); like JavaScript
        /// it is not JSON, but strings keep double quotes.
        /// </summary>
        Tabular
    }
}
