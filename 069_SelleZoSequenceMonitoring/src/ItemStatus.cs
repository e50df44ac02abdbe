/*
 * Four states an item can be in; Original is value 0, the enum's default.
 */
namespace SelleZo.Sequence.Monitoring
{
    public enum ItemStatus
    {
        Original,
        Updated,
        Added,
        Deleted
    }
}
