/*
 * Event data that exposes the job an event concerns; only this assembly can construct it.
 */
using System;

namespace SelleZo.Sequence.Jobs
{
    public class JobEventArgs : EventArgs
    {
        internal JobEventArgs(Job job)
        {
            Job = job;
        }
        
        public Job Job { get; }
    }
}
