/*
 * Event data that carries a job and a settable Cancel flag that handlers can raise.
 */
namespace SelleZo.Sequence.Jobs
{
    public sealed class CancellableJobEventArgs : JobEventArgs
    {
        internal CancellableJobEventArgs(Job job) : base(job)
        {
        }
        public bool Cancel { get; set; }
    }
}
