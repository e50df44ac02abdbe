namespace SelleZo.Sequence.Security
{
    /// <summary>
    /// Which groups of the organization tree besides the granted one a permission reaches: the
    /// groups below it, above it, or both. ThisTable: a table permission that covers the table only.
    /// </summary>
    public enum CascadeType
    {
        None,
        Lower,
        Upper,
        UpperAndLower,
        ThisTable,
    }
}
