namespace SelleZo.Sequence.Web.Json
{
    /// <summary>
    /// Selects whether output is strict JSON or JavaScript syntax.
    /// </summary>
    public enum JsonTextWriterMode
    {
        Json,
        JavaScript
    }
}
