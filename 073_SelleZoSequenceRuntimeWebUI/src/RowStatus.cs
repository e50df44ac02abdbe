/*
 * Marks a row as unchanged, changed, removed or newly added.
 */
namespace SelleZo.Sequence.Runtime.Web.UI
{
    enum RowStatus
    {
        Original,
        Updated,
        Deleted,
        Added
    }
}
