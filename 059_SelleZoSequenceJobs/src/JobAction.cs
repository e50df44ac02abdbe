/*
 * The recycle, stop or start requests that can be processed for a job.
 */
namespace SelleZo.Sequence.Jobs
{
    internal enum JobAction
    {
        Recycle,
        Stop,
        Start
    }
}
