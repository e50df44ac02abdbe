/*
 * Writes job-listener activity events to a Trace, one extension method per event, as warnings for
 * failures and as informational messages for lifecycle steps. Each method checks the trace's
 * matching level flag first, so no message is built or passed on when that level is off. Message
 * text comes from RuntimeRs resource strings, and the values each method passes must line up with
 * the placeholders in its resource string.
 */
using SelleZo.Sequence.Jobs.Activities;
using SelleZo.Sequence.Jobs.Runtime.Data;

namespace SelleZo.Sequence.Jobs.Diagnostics
{
    internal static class RuntimeTraceExtensions
    {
        /// <summary>
        /// Unlike the informational methods, this one formats the text itself with string.Format
        /// under RuntimeRs.Culture and hands TraceWarning a finished string. The activity name
        /// comes before the job name in the argument list.
        /// </summary>
        internal static void JobListenerActivityComponentFailedToActivateBecauseJobDoesntExist(this Trace trace, JobListenerActivity activity)
        {
            // Because of this guard, the string.Format call is skipped entirely when warnings are
            // disabled.
            if (trace.ShouldTraceWarning)
            {
                trace.TraceWarning(
                     string.Format(Runtime.RuntimeRs.Culture, Runtime.RuntimeRs.TraceJobListenerActivityComponentFailedToActivateBecauseJobDoesntExist, activity.Name, activity.JobName));
            }
        }

        internal static void JobListenerActivityListenerCreating(this Trace trace, JobListenerActivity activity)
        {
            if (trace.ShouldTraceInformation)
            {
                // The resource format and its values are passed separately, with the activity name
                // first and the job name second, so the resource's placeholders must follow that
                // order.
                trace.TraceInformation(
                     Runtime.RuntimeRs.TraceJobListenerActivityListenerCreating, activity.Name, activity.JobName);
            }
        }

        /// <summary>
        /// The activity name is taken from the metadata and the job name from the Job instance, not
        /// from the activity object used by the methods above.
        /// </summary>
        internal static void JobListenerActivityListenerStarting(
            this Trace trace, JobListenerActivityMetadata activityMetadata, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(
                     Runtime.RuntimeRs.TraceJobListenerActivityListenerStarting, activityMetadata.ActivityName, job.Name);
            }
        }

        /// <summary>
        /// Mirrors the starting message, with the same argument order of activity name then job
        /// name.
        /// </summary>
        internal static void JobListenerActivityListenerStopping(
                this Trace trace, JobListenerActivityMetadata activityMetadata, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(
                     Runtime.RuntimeRs.TraceJobListenerActivityListenerStopping, activityMetadata.ActivityName, job.Name);
            }
        }

        /// <summary>
        /// The message holds the activity name, the topic and the subscription, in that order; the
        /// job argument does not appear in the message.
        /// </summary>
        internal static void JobListenerActivityTopicSubscriberInitializing(
            this Trace trace, string topicName, string subscriptionName, Job job, JobListenerActivityMetadata activityMetadata)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(
                     Runtime.RuntimeRs.TraceJobListenerActivityTopicSubscriberInitializing, activityMetadata.ActivityName,
                    topicName, subscriptionName);
            }
        }

        /// <summary>
        /// The message holds the activity name followed by the queue name; the job argument is not
        /// part of the message.
        /// </summary>
        internal static void JobListenerActivityAcknowledgementQueueInitializing(
            this Trace trace, string queueName, Job job, JobListenerActivityMetadata activityMetadata)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(
                     Runtime.RuntimeRs.TraceJobListenerActivityAcknowledgementQueueInitializing,
                    activityMetadata.ActivityName, queueName);
            }
        }

        /// <summary>
        /// Only the activity name from the metadata goes into this message.
        /// </summary>
        internal static void JobListenerActivityListenerDeactivating(this Trace trace, JobListenerActivityMetadata metadata)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(
                         Runtime.RuntimeRs.TraceJobListenerActivityListenerDeactivating, metadata.ActivityName);
            }
        }

        /// <summary>
        /// This warning and the three after it pass the resource text alone with no arguments, so
        /// their messages carry no detail from the metadata.
        /// </summary>
        internal static void JobListenerActivityListenerUnableToExecuteBecauseWorkflowDoesntExist(
            this Trace trace, JobListenerActivityMetadata metadata)
        {
            if (trace.ShouldTraceWarning)
            {
                trace.TraceWarning(
                        Runtime.RuntimeRs.TraceJobListenerActivityListenerUnableToExecuteBecauseWorkflowDoesntExist);
            }
        }

        internal static void JobListenerActivityListenerUnableToExecuteBecauseActivityDoesntExist(
            this Trace trace, JobListenerActivityMetadata metadata)
        {
            if (trace.ShouldTraceWarning)
            {
                trace.TraceWarning(
                        Runtime.RuntimeRs.TraceJobListenerActivityListenerUnableToExecuteBecauseActivityDoesntExist);
            }
        }

        internal static void JobListenerActivityListenerUnableToExecuteBecauseActivityIsNotEnabled(
            this Trace trace, JobListenerActivityMetadata metadata)
        {
            if (trace.ShouldTraceWarning)
            {
                trace.TraceWarning(
                        Runtime.RuntimeRs.TraceJobListenerActivityListenerUnableToExecuteBecauseActivityIsNotEnabled);
            }
        }

        internal static void JobListenerActivityListenerUnableToExecuteBecauseAssociatedJobNameWasChanged(
                this Trace trace, JobListenerActivityMetadata metadata)
        {
            if (trace.ShouldTraceWarning)
            {
                trace.TraceWarning(
                        Runtime.RuntimeRs.TraceJobListenerActivityListenerUnableToExecuteBecauseAssociatedJobNameWasChanged);
            }
        }

        /// <summary>
        /// The message carries three values, in order: the activity name, the message id and the
        /// correlation id.
        /// </summary>
        internal static void JobListenerActivityMessageRecieved(
            this Trace trace, JobListenerActivityMetadata activityMetadata, string messageId, string correlationId)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(
                     Runtime.RuntimeRs.TraceJobListenerActivityMessageRecieved, activityMetadata.ActivityName, messageId, correlationId);
            }
        }

        /// <summary>
        /// Only the activity name and the correlation id are logged here; the message id is not
        /// part of this message.
        /// </summary>
        internal static void JobListenerActivitySendingAcknowledgementMessage(
            this Trace trace, JobListenerActivityMetadata activityMetadata, string correlationId)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(
                     Runtime.RuntimeRs.TraceJobListenerActivitySendingAcknowledgementMessage, activityMetadata.ActivityName, correlationId);
            }
        }
    }
}
