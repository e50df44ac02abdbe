namespace SelleZo.Sequence.Jobs
{
    using System;
    using System.Threading;
    using Utility;

    /// <summary>
    /// Represents the scheduler of a job.
    /// </summary>
    internal sealed class JobScheduler : IDisposable
    {
        /// <summary>
        /// Holds the job instance.
        /// </summary>
        private readonly Job job;

        /// <summary>
        /// Holds the start boundary calculated for the current trigger.
        /// </summary>
        private DateTime startBoundary;

        /// <summary>
        /// Holds the end boundary calculated for the current trigger.
        /// </summary>
        private DateTime endBoundary;

        /// <summary>
        /// Holds the current trigger strategy instance.
        /// </summary>
        private ITriggerStrategy triggerStrategy;

        /// <summary>
        /// Holds the scheduling timer instance.
        /// </summary>
        private Timer timer;

        /// <summary>
        /// Holds the <see cref="DateTime" /> that the next job run will be scheduled.
        /// </summary>
        private DateTime nextRunTime;

        /// <summary>
        /// Guards the timer and trigger strategy between Stop and the timer callback.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="JobScheduler" /> class.
        /// </summary>
        /// <param name="job">The job.</param>
        internal JobScheduler(Job job) =>
            this.job = job;

        /// <summary>
        /// Gets the next job run time if exists.
        /// </summary>
        /// <value>
        /// The <see cref="DateTime" /> of the next job run if the trigger strategy has one; otherwise, <c>null</c>.
        /// </value>
        internal DateTime? NextRunTime =>
            this.nextRunTime != DateTime.MinValue ? this.nextRunTime : (DateTime?)null;

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // The timer field is set to null, so Dispose can be called more than once.
            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
        }

        /// <summary>
        /// Starts the scheduler.
        /// </summary>
        internal void Start()
        {
            // With no trigger, the boundaries keep their earlier values. MinValue means "no
            // boundary".
            var trigger = job.Definition.Trigger;
            if (trigger != null)
            {
                this.startBoundary = trigger.StartBoundary;
                this.endBoundary = trigger.EndBoundary;
            }

            this.triggerStrategy = TriggerStrategyFactory.Create(trigger);

            var now = DateTime.Now;
            // MinValue from CheckBoundaries means there is no run, because the end boundary has
            // been passed or the strategy has no run.
            this.nextRunTime = this.CheckBoundaries(this.triggerStrategy.GetFirstRunTime());

            if (this.nextRunTime > now)
            {
                // A future run is scheduled on the timer, and a run time that is already due
                // starts at once. With MinValue, neither happens.
                this.ScheduleJob(this.nextRunTime - now);
            }
            else if (this.nextRunTime != DateTime.MinValue)
            {
                this.StartJob();
            }
        }

        /// <summary>
        /// Stops the scheduler.
        /// </summary>
        internal void Stop()
        {
            lock (this.syncRoot)
            {
                if (this.timer != null)
                {
                    this.timer.Dispose();
                    this.timer = null;
                    // The state is reset only when a timer existed. A scheduler that started a job
                    // without a timer keeps its strategy.
                    this.nextRunTime = DateTime.MinValue;
                    this.triggerStrategy = null;
                }
            }
        }

        /// <summary>
        /// Starts the job.
        /// </summary>
        private void StartJob()
        {
            // The job is started before the next time is computed, so the next run is measured
            // from after the start call returns.
            this.job.Start(JobStartReason.Schedule);

            lock (this.syncRoot)
            {
                // A stopped scheduler has no strategy and schedules nothing further.
                if (this.triggerStrategy == null)
                {
                    return;
                }

                var now = DateTime.Now;

                var nextRunTimeCandidate = this.triggerStrategy.GetNextRunTime(now);
                // A candidate of MinValue from the strategy means the schedule has ended.
                if (nextRunTimeCandidate > DateTime.MinValue)
                {
                    this.nextRunTime = this.CheckBoundaries(nextRunTimeCandidate);

                    // A time that is not later than now is not scheduled, so the chain of runs stops
                    // there. NextRunTime still reports that time.
                    if (this.nextRunTime > now)
                    {
                        this.ScheduleJob(this.nextRunTime - now);
                    }
                }
                else
                {
                    this.nextRunTime = DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// Called when a timer is fired.
        /// </summary>
        /// <param name="state">The state.</param>
        private void OnTimer(object state)
        {
            this.StartJob();
        }

        /// <summary>
        /// Starts or schedules the job with the specified due date.
        /// </summary>
        /// <param name="dueDate">The due date.</param>
        private void ScheduleJob(TimeSpan dueDate)
        {
            if (this.timer == null)
            {
                // A period of zero makes the timer fire once. Each run reschedules itself through
                // Change.
                this.timer = new Timer(this.OnTimer, null, dueDate, TimeSpan.Zero);
            }
            else
            {
                _ = this.timer.Change(dueDate, TimeSpan.Zero);
            }
        }

        /// <summary>
        /// Checks the boundaries of the current trigger.
        /// </summary>
        /// <param name="dateTime">The date time.</param>
        /// <returns>The next scheduled date, a <see cref="DateTime.MinValue" /> or <see cref="startBoundary" />.</returns>
        private DateTime CheckBoundaries(DateTime dateTime)
        {
            // A time before the start boundary is moved up to it. For example, if the candidate is
            // 08:00 and the start is 09:00, the result is 09:00.
            if (this.startBoundary != DateTime.MinValue && this.startBoundary > dateTime)
            {
                return this.startBoundary; // initial start boundary
            }
            else if (this.endBoundary != DateTime.MinValue && dateTime > this.endBoundary)
            {
                return DateTime.MinValue; // passed the end boundary
            }
            else
            {
                return dateTime;
            }
        }
    }
}
