/*
 * Sort direction in which Ascending is zero, so a default value means ascending.
 */
namespace SelleZo.Sequence.Data
{
    public enum eColumnOrderType
    {
        Ascending = 0,
        Descending
    }
}
