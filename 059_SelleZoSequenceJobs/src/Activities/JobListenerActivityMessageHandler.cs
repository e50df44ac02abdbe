using System.Collections.Generic;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Activities
{
    /// <summary>
    /// Takes the messages of a listener job to a listener step: each message runs through the steps
    /// that the settings' bindings register (acknowledgement, duplicate detection, ...) and then
    /// reaches every instance of the step that is listening (pending, or waiting for more input or
    /// for a reset), as the input of its execution.
    /// </summary>
    public abstract class JobListenerActivityMessageHandler
    {
        private readonly JobListenerActivity activity;
        private readonly JobListenerActivityMessageHandlerSettings settings;

        protected JobListenerActivityMessageHandler(JobListenerActivity activity, JobListenerActivityMessageHandlerSettings settings)
        {
            Utility.Guard.ArgumentNotNull(nameof(activity), activity);
            Utility.Guard.ArgumentNotNull(nameof(settings), settings);
            this.activity = activity;
            this.settings = settings;
        }

        public JobListenerActivity Activity
        {
            get { return activity; }
        }

        protected JobListenerActivityMessageHandlerSettings Settings
        {
            get { return settings; }
        }

        internal void OnMessageInternal(JobListenerActivityMessage message)
        {
            var bindingContext = new JobListenerActivityExecutionBindingContext();
            foreach (IJobListenerActivityExecutionBinding binding in settings.Bindings)
            {
                binding.RegisterSteps(bindingContext);
            }
            bindingContext.RegisterStep(new ExecuteActivityStep(this));

            var context = new JobListenerActivityExecutionContext(activity, bindingContext.Steps, settings.CancellationToken);
            context.Execute(ref message);
        }

        /// <summary>
        /// Gives the message to the listening instances of the step.
        /// </summary>
        protected virtual void OnMessage(JobListenerActivityMessage message)
        {
            IWorkflowExecutionService executionService = WorkflowRuntime.Engine.GetServiceWithCheck<IWorkflowExecutionService>();

            var arguments = new ActivityInstanceSelectArguments();
            arguments.ActivityId = activity.Id;
            // A listening instance is one that has not completed: it waits (pending) for input, or
            // has taken a message already and waits for more (WaitingForInput) or for a reset.
            arguments.StatusFilter.Add(ActivityInstanceStatus.Pending);
            arguments.StatusFilter.Add(ActivityInstanceStatus.WaitingForInput);
            arguments.StatusFilter.Add(ActivityInstanceStatus.WaitingForReset);

            foreach (ActivityInstance instance in new List<ActivityInstance>(executionService.SelectActivityInstance(arguments)))
            {
                if (settings.CancellationToken != null)
                {
                    settings.CancellationToken.ThrowIfCancellationRequested();
                }
                executionService.ExecuteActivity(ActivityExecutionContext.Create(instance, message), true);
            }
        }

        private sealed class ExecuteActivityStep : JobListenerActivityExecutionStep
        {
            private readonly JobListenerActivityMessageHandler handler;

            internal ExecuteActivityStep(JobListenerActivityMessageHandler handler)
                : base(JobListenerActivityExecutionStepNames.ExecuteActivityStep)
            {
                this.handler = handler;
            }

            protected override void Execute(JobListenerActivityExecutionContext context, ref JobListenerActivityMessage message)
            {
                handler.OnMessage(message);
                context.Execute(ref message);
            }
        }
    }
}
