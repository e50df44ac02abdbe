/*
 * Builds, without throwing, the exceptions for a listener activity component that cannot activate
 * because its workflow or its activity is missing. Both fill a localized template from RuntimeRs
 * with the metadata's activity id and workflow id, in that order.
 */
using System;
using System.Globalization;
using SelleZo.Sequence.Jobs.Runtime.Data;

namespace SelleZo.Sequence.Jobs.Runtime.Utility
{
    /// <summary>
    /// The exceptions of the jobs runtime; each method returns the exception for the caller to throw.
    /// </summary>
    internal static class ThrowUtil
    {
        internal static Exception JobListenerActivityComponentFailedToActivateBecauseWorkflowDoesntExist(JobListenerActivityMetadata metadata)
        {
            // CurrentCulture governs how the arguments are formatted, while the template text
            // comes in RuntimeRs.Culture. The metadata must not be null, or reading ActivityId
            // throws.
            return new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                RuntimeRs.ExJobListenerActivityComponentFailedToActivateBecauseWorkflowDoesntExist, metadata.ActivityId, metadata.WorkflowId));
        }

        internal static Exception JobListenerActivityComponentFailedToActivateBecauseActivityDoesntExist(JobListenerActivityMetadata metadata)
        {
            return new InvalidOperationException(string.Format(CultureInfo.CurrentCulture,
                RuntimeRs.ExJobListenerActivityComponentFailedToActivateBecauseActivityDoesntExist, metadata.ActivityId, metadata.WorkflowId));
        }
    }
}
