/*
 * Event data carrying a single activity instance, raised for example when RollbackInternal rolls
 * an activity back to itself.
 */
using System;

namespace SelleZo.Sequence
{
    public sealed class ActivityInstanceEventArgs : EventArgs
    {
        private readonly ActivityInstance activityInstance;

        internal ActivityInstanceEventArgs(ActivityInstance activityInstance)
        {
            this.activityInstance = activityInstance;
        }

        public ActivityInstance ActivityInstance
        {
            get { return activityInstance; }
        }
    }
}
