/*
 * Gives each notable host, job manager, job store and job lifecycle event its own extension method
 * on Trace, so call sites name the event rather than build messages. Each method first checks the
 * matching level flag, so message formatting is skipped entirely when that level is off. It then
 * writes a resource string, formatted with the job or component name when the message takes one.
 * Failures are written as error data, with the exception passed alongside the text.
 */
namespace SelleZo.Sequence.Jobs.Diagnostics
{
    using System;

    internal static class TraceExtensions
    {
        /// <summary>
        /// The Opening/Opened and Closing/Closed pairs bracket the host's lifecycle and are emitted
        /// at information level only.
        /// </summary>
        internal static void JobHostOpening(this Trace trace)
        {
            // The level check comes before the resource lookup, so a disabled level costs only a
            // property read.
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobHostOpening);
            }
        }

        internal static void JobHostOpened(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobHostOpened);
            }
        }

        internal static void JobHostClosing(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobHostClosing);
            }
        }

        internal static void JobHostClosed(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobHostClosed);
            }
        }

        /// <summary>
        /// Formats the component type's FullName, while the other component methods pass the Type
        /// itself to Format.
        /// </summary>
        internal static void JobHostComponentOpening(this Trace trace, Type componentType)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobHostComponentOpening.Format(componentType.FullName));
            }
        }

        /// <summary>
        /// A component that fails to open is logged at error level, with its Type in the message
        /// and the exception passed to TraceErrorData.
        /// </summary>
        internal static void JobHostFailedToOpenComponent(this Trace trace, Type componentType, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobHostFailedToOpenComponent.Format(componentType), ex);
            }
        }

        internal static void JobHostComponentClosing(this Trace trace, Type componentType)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobHostComponentClosing.Format(componentType));
            }
        }

        internal static void JobHostFailedToCloseComponent(this Trace trace, Type componentType, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobHostFailedToCloseComponent.Format(componentType), ex);
            }
        }

        internal static void JobHostFailedToGetHostMetadata(this Trace trace, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobHostFailedToGetHostMetadata, ex);
            }
        }
        #region JobManager TraceExtensions

        /// <summary>
        /// These are the job manager's lifecycle markers, all at information level; Loading/Loaded
        /// is traced separately from Opening/Opened.
        /// </summary>
        internal static void JobManagerLoading(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerLoading);
            }
        }

        internal static void JobManagerLoaded(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerLoaded);
            }
        }

        internal static void JobManagerOpening(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerOpening);
            }
        }

        internal static void JobManagerOpened(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerOpened);
            }
        }

        internal static void JobManagerClosing(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerClosing);
            }
        }

        internal static void JobManagerClosed(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerClosed);
            }
        }

        /// <summary>
        /// Job-level messages are keyed by the job's Name. When information tracing is on, a null
        /// job throws a NullReferenceException here, before anything is written.
        /// </summary>
        internal static void JobManagerJobActivating(this Trace trace, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerJobActivating.Format(job.Name));
            }
        }

        /// <summary>
        /// Suspension is traced as information rather than as an error, so it checks
        /// ShouldTraceInformation.
        /// </summary>
        internal static void JobManagerJobSuspended(this Trace trace, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerJobSuspended.Format(job.Name));
            }
        }

        /// <summary>
        /// Activation and deactivation failures carry both the job name and the exception.
        /// </summary>
        internal static void JobManagerFailedToActivateJob(this Trace trace, Job job, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobManagerFailedToActivateJob.Format(job.Name), ex);
            }
        }

        internal static void JobManagerJobDeactivating(this Trace trace, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerJobDeactivating.Format(job.Name));
            }
        }

        internal static void JobManagerFailedToDeactivateJob(this Trace trace, Job job, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobManagerFailedToDeactivateJob.Format(job.Name), ex);
            }
        }

        internal static void JobManagerActionProcessing(this Trace trace, Guid jobId, JobStoreAction action)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerActionProcessing);
            }
        }

        internal static void JobManagerActionProcessed(this Trace trace, Guid jobId, JobStoreAction action)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerActionProcessed);
            }
        }

        /// <summary>
        /// Store actions are the JobStoreAction values Added or Deleted; the job actions in the
        /// next method are Recycle, Stop or Start.
        /// </summary>
        internal static void JobManagerFailedToProcessStoreAction(this Trace trace, Guid jobId, JobStoreAction action, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobManagerFailedToProcessStoreAction, ex);
            }
        }

        internal static void JobManagerFailedToProcessAction(this Trace trace, Guid jobId, JobAction action, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobManagerFailedToProcessAction, ex);
            }
        }

        internal static void JobManagerChangeListenerTriggered(this Trace trace)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobManagerChangeListenerTriggered);
            }
        }

        /// <summary>
        /// A listener failure is logged at error level with its exception, while a triggered
        /// listener only writes an informational line.
        /// </summary>
        internal static void JobManagerChangeListenerFailed(this Trace trace, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobManagerChangeListenerFailed, ex);
            }
        }

        #endregion

        /// <summary>
        /// Formats with the job id because CreateJobMetadata calls this when deserialization fails,
        /// before any definition, and so any job name, is available.
        /// </summary>
        internal static void JobStoreFailedToDeserializeJobDefinition(this Trace trace, Guid jobId, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobStoreFailedToDeserializeJobDefinition.Format(jobId), ex);
            }
        }

        /// <summary>
        /// Including the start reason lets scheduled and manual runs be told apart in the log.
        /// </summary>
        internal static void JobStarting(this Trace trace, Job job, JobStartReason reason)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobStarting.Format(job.Name, reason));
            }
        }

        internal static void JobFailedToStart(this Trace trace, Job job, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobFailedToStart.Format(job.Name), ex);
            }
        }

        internal static void JobStopping(this Trace trace, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(string.Format(Rs.TraceJobStopping, job.Name));
            }
        }

        internal static void JobStatusChanged(this Trace trace, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                // Logs the job's State at the moment of the call, such as Running or Suspended.
                trace.TraceInformation(Rs.TraceJobStatusChanged.Format(job.Name, job.State));
            }
        }

        /// <summary>
        /// Recycling and its failure are both keyed by the job name, like the other job-level
        /// messages.
        /// </summary>
        internal static void JobRecycling(this Trace trace, Job job)
        {
            if (trace.ShouldTraceInformation)
            {
                trace.TraceInformation(Rs.TraceJobRecycling.Format(job.Name));
            }
        }

        /// <summary>
        /// The level depends on the exception. A null exception logs at information level, and a
        /// non-null one at warning level with the exception attached. Both use the same resource
        /// string, formatted with the job name, the run duration, the result and the exception; for
        /// example, a Succeeded run of 00:00:12 with no exception goes out as information.
        /// </summary>
        internal static void JobCompleted(this Trace trace, Job job, JobResult result, TimeSpan runDuration, Exception exception)
        {
            if (exception == null)
            {
                if (trace.ShouldTraceInformation)
                {
                    trace.TraceInformation(Rs.TraceJobCompletedWithError.Format(job.Name, runDuration, result, exception));
                }
            }
            else
            {
                if (trace.ShouldTraceWarning)
                {
                    trace.TraceWarning(Rs.TraceJobCompletedWithError.Format(job.Name, runDuration, result, exception), exception);
                }
            }
        }

        internal static void JobFailedToRecycle(this Trace trace, Job job, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobFailedToRecycle.Format(job.Name), ex);
            }
        }

        /// <summary>
        /// Requires job.Definition to be set when error tracing is on, because the message uses its
        /// Name.
        /// </summary>
        internal static void JobHistoryManagerFailedToUpdateJobStarted(this Trace trace, JobMetadata job, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobHistoryManagerFailedToUpdateJobStarted.Format(job.Definition.Name), ex);
            }
        }

        internal static void JobHistoryManagerFailedToUpdateJobCompleted(this Trace trace, JobMetadata job, Exception ex)
        {
            if (trace.ShouldTraceError)
            {
                trace.TraceErrorData(Rs.TraceJobHistoryManagerFailedToUpdateJobCompleted.Format(job.Definition.Name), ex);
            }
        }
    }
}
