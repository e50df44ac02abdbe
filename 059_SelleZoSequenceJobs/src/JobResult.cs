/*
 * The outcome of a job run; Unknown is the default value, zero.
 */
namespace SelleZo.Sequence.Jobs
{
    public enum JobResult
    {
        Unknown,
        Succeeded,
        Canceled,
        Faulted,
    }
}
