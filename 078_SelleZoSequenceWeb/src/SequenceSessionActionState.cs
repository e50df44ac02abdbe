/*
 * Three session action states with explicit values; None is zero, the default.
 */
namespace SelleZo.Sequence.Web
{
    public enum SequenceSessionActionState
    {
        Issue = 2,
        Expire = 1,
        None = 0
    }
}
