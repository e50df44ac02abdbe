/*
 * Members are cast to byte in notifications, so reordering them changes the values sent.
 */
namespace SelleZo.Sequence.Jobs
{
    internal enum JobAction
    {
        Recycle,
        Stop,
        Start,
    }

    internal enum JobStoreAction
    {
        Added,
        Deleted
    }
}
