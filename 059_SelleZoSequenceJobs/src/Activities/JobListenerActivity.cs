using System;
using System.Collections.Generic;
using System.ComponentModel;
using SelleZo.Sequence.Activities;

namespace SelleZo.Sequence.Jobs.Activities
{
    /// <summary>
    /// A workflow step that receives the messages of a listener job (used by the e-mail listener
    /// step, the jobs runtime's listener component, deployment and the jobs designer). The job is named by JobName; each step kind gives its message handler.
    /// </summary>
    [Serializable]
    public abstract class JobListenerActivity : DataBoundActivity
    {
        private string jobName;

        protected JobListenerActivity()
        {
        }

        /// <summary>
        /// The name of the listener job whose messages this step receives.
        /// </summary>
        [DefaultValue(null)]
        public string JobName
        {
            get { return jobName; }
            set { jobName = value; }
        }

        /// <summary>
        /// The handler that takes the job's messages to this step.
        /// </summary>
        protected abstract JobListenerActivityMessageHandler GetMessageHandler(JobListenerActivityMessageHandlerSettings settings);

        internal JobListenerActivityMessageHandler CreateMessageHandler(JobListenerActivityMessageHandlerSettings settings)
        {
            return GetMessageHandler(settings);
        }
    }

    /// <summary>
    /// Gives the jobs runtime the message handler of a listener step.
    /// </summary>
    internal static class JobListenerActivityMessageHandlerFactory
    {
        internal static JobListenerActivityMessageHandler GetHandler(JobListenerActivity activity, JobListenerActivityMessageHandlerSettings settings)
        {
            Utility.Guard.ArgumentNotNull(nameof(activity), activity);
            Utility.Guard.ArgumentNotNull(nameof(settings), settings);
            return activity.CreateMessageHandler(settings);
        }
    }

    /// <summary>
    /// A cancellation signal that handlers check while they take a message.
    /// </summary>
    public interface ICancellationToken
    {
        bool IsCancellationRequested { get; }

        void ThrowIfCancellationRequested();
    }

    /// <summary>
    /// A message of a listener job as a listener step receives it.
    /// </summary>
    public abstract class JobListenerActivityMessage
    {
        public abstract string Id { get; set; }

        public abstract string CorrelationId { get; set; }

        public abstract IDictionary<string, object> Properties { get; }

        public abstract T GetBody<T>();
    }

    /// <summary>
    /// What the runtime asks of a handler: cancellation, acknowledgement and duplicate detection,
    /// and the bindings that add steps to each message's execution.
    /// </summary>
    public sealed class JobListenerActivityMessageHandlerSettings
    {
        private readonly List<IJobListenerActivityExecutionBinding> bindings = new List<IJobListenerActivityExecutionBinding>();

        public ICancellationToken CancellationToken { get; set; }

        public bool RequiresAcknowledgement { get; set; }

        public bool RequiresDuplicateDetection { get; set; }

        public IList<IJobListenerActivityExecutionBinding> Bindings
        {
            get { return bindings; }
        }
    }

    /// <summary>
    /// Adds steps to the execution of a message.
    /// </summary>
    public interface IJobListenerActivityExecutionBinding
    {
        void RegisterSteps(JobListenerActivityExecutionBindingContext context);
    }

    public static class JobListenerActivityExecutionStepNames
    {
        public const string AcknowledgementMessageStep = "AcknowledgementMessage";

        public const string DuplicateDetectionStep = "DuplicateDetection";

        public const string ExecuteActivityStep = "ExecuteActivity";
    }

    /// <summary>
    /// The ordered steps that a message goes through; bindings register theirs here.
    /// </summary>
    public sealed class JobListenerActivityExecutionBindingContext
    {
        private readonly List<JobListenerActivityExecutionStep> steps = new List<JobListenerActivityExecutionStep>();

        internal JobListenerActivityExecutionBindingContext()
        {
        }

        internal IList<JobListenerActivityExecutionStep> Steps
        {
            get { return steps; }
        }

        public void RegisterStep(JobListenerActivityExecutionStep step)
        {
            Utility.Guard.ArgumentNotNull(nameof(step), step);
            steps.Add(step);
        }

        public void RegisterStepFirst(JobListenerActivityExecutionStep step)
        {
            Utility.Guard.ArgumentNotNull(nameof(step), step);
            steps.Insert(0, step);
        }
    }

    /// <summary>
    /// One step of a message's execution; a step goes on to the next through the context.
    /// </summary>
    public abstract class JobListenerActivityExecutionStep
    {
        private readonly string name;

        protected JobListenerActivityExecutionStep(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }

        /// <summary>
        /// By default a step hands the message on to the next one.
        /// </summary>
        protected virtual void Execute(JobListenerActivityExecutionContext context, ref JobListenerActivityMessage message)
        {
            context.Execute(ref message);
        }

        internal void ExecuteInternal(JobListenerActivityExecutionContext context, ref JobListenerActivityMessage message)
        {
            Execute(context, ref message);
        }
    }

    /// <summary>
    /// The execution of one message through the steps; Execute runs the next step.
    /// </summary>
    public sealed class JobListenerActivityExecutionContext
    {
        private readonly IList<JobListenerActivityExecutionStep> steps;
        private readonly Dictionary<string, object> acknowledgementMessageProperties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly JobListenerActivity activity;
        private readonly ICancellationToken cancellationToken;
        private int next;

        internal JobListenerActivityExecutionContext(JobListenerActivity activity, IList<JobListenerActivityExecutionStep> steps, ICancellationToken cancellationToken)
        {
            this.activity = activity;
            this.steps = steps;
            this.cancellationToken = cancellationToken;
        }

        public JobListenerActivity Activity
        {
            get { return activity; }
        }

        /// <summary>
        /// The properties that the acknowledgement of the message carries back to the job.
        /// </summary>
        public IDictionary<string, object> AcknowledgementMessageProperties
        {
            get { return acknowledgementMessageProperties; }
        }

        public void Execute(ref JobListenerActivityMessage message)
        {
            if (next >= steps.Count)
            {
                return;
            }
            if (cancellationToken != null)
            {
                cancellationToken.ThrowIfCancellationRequested();
            }
            JobListenerActivityExecutionStep step = steps[next++];
            step.ExecuteInternal(this, ref message);
        }
    }
}
