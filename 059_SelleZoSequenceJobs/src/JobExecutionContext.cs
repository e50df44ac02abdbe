/*
 * Holds the state for one run of a job. The constructor captures the job's command, its
 * cancellation token and a progress sink, and it gives each run a new Guid. Shared data, host
 * context and service lookups are forwarded to the job's host. The handler factory is looked up
 * from the host's handler factories the first time it is read and is then reused for the rest of
 * the run. Result, Error and the stopwatch are internal slots that hold the run's outcome and
 * timing.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;

namespace SelleZo.Sequence.Jobs
{
    public sealed class JobExecutionContext : IServiceProvider
    {
        private readonly Job job;
        private readonly Guid id;
        private readonly Command command;
        private readonly IProgress<JobProgressStatus> status;
        private readonly CancellationToken token;
        private IJobHandlerFactory handlerFactory;
        private JobResult result;
        private Exception error;
        private readonly Stopwatch durationStopwatch;

        internal JobExecutionContext(Job job, CancellationToken token, IProgress<JobProgressStatus> status)
        {
            this.job = job;
            // The command is read once here, so a later reassignment of Definition.Command is not
            // seen through Command during this run.
            this.command = job.Definition.Command;
            this.token = token;
            // A null progress sink is replaced by NullJobProgress.Instance, so Status is never
            // null and handlers can report progress without checking.
            this.status = status ?? NullJobProgress.Instance;
            this.durationStopwatch = new Stopwatch();
            id = Guid.NewGuid();
        }

        public Guid Id
        {
            get { return id; }
        }
        public Command Command
        {
            get { return command; }
        }
        public JobDefinition Definition
        {
            get { return job.Definition; }
        }
        public IDictionary SharedData
        {
            get { return job.SharedData; }
        }
        public IProgress<JobProgressStatus> Status
        {
            get { return status; }
        }
        internal CancellationToken Token
        {
            get { return token; }
        }
        internal IJobHandlerFactory HandlerFactory
        {
            get
            {
                // The lookup passes this context, so the handler mode is chosen from this run's
                // command. The result is cached in the field without a lock.
                if (handlerFactory == null)
                {
                    this.handlerFactory = HostContext.HandlerFactories.GetFactory(this);
                }
                return this.handlerFactory;
            }
        }
        internal JobHostContext HostContext
        {
            get { return this.job.HostContext; }
        }
        internal JobResult Result
        {
            get { return result; }
            set { result = value;}
        }
        internal Exception Error
        {
            get { return error; }
            set { error = value; }
        }
        internal Stopwatch DurationStopwatch
        {
            get { return durationStopwatch; }
        }

        /// <summary>
        /// Service lookups are not answered here but are forwarded to the host context.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return HostContext.GetService(serviceType);
        }
    }
}
