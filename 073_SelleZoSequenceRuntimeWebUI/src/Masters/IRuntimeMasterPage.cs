namespace SelleZo.Sequence.Runtime.Web.UI.Masters
{
    /// <summary>
    /// Master pages exposing a settable document type.
    /// </summary>
    public interface IRuntimeMasterPage
    {
        /// <summary>
        /// Gets or sets the type of the doc.
        /// </summary>
        /// <value>The type of the doc.</value>
        string DocType { get; set; }
    }
}
