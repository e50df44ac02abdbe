/*
 * Adds a duplicate-detection step to the email listener activity's execution pipeline, and the
 * step registers itself at the front of the step list.
 */
using SelleZo.Sequence.Jobs.Activities;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    internal class DuplicateDetectionEmailListenerActivityExecutionStep : JobListenerActivityExecutionStep, IJobListenerActivityExecutionBinding
    {
        private readonly EmailListenerActivity activity;

        internal DuplicateDetectionEmailListenerActivityExecutionStep(EmailListenerActivity activity)
            : base(JobListenerActivityExecutionStepNames.DuplicateDetectionStep)
        {
            this.activity = activity;
        }

        void IJobListenerActivityExecutionBinding.RegisterSteps(JobListenerActivityExecutionBindingContext context)
        {
            // Registering first places this step ahead of any step registered later without
            // RegisterStepFirst.
            context.RegisterStepFirst(this);
        }
    }
}
