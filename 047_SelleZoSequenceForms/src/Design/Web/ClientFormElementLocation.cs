using System.Diagnostics.CodeAnalysis;

namespace SelleZo.Sequence.Forms.Design.Web
{
    /// <summary>
    /// Represents a position where a new element may be inserted in a document.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1027:MarkEnumsWithFlags", Justification = "Naming convention")]
    [SuppressMessage("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue", Justification = "Used as 0 based array indexer")]
    public enum ClientFormElementLocation
    {
        /// <summary>
        /// The attribute marks these values as a zero-based array index, so keep them contiguous
        /// from zero in this order.
        /// </summary>
        Before = 0,
        After = 1,
        First = 2,
        Last = 3,
        FirstChild = 4,
        LastChild = 5,
    }
}
