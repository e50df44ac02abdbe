/*
 * The kinds of change in the job store: a job was added or deleted.
 */
namespace SelleZo.Sequence.Jobs
{
    internal enum JobStoreAction
    {
        Added,
        Deleted
    }
}
