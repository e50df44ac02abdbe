/*
 * Four string matching modes stored as a byte, with Exact as zero.
 */
namespace SelleZo.Sequence.Data
{
    public enum SearchFilter : byte
    {
        Exact,
        StartsWith,
        EndsWith,
        Contains
    }
}
