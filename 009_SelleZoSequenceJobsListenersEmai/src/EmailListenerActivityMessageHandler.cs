/*
 * Creates the email listener's message handler. When the settings ask for duplicate detection, it
 * also adds the email duplicate-detection binding.
 */
using SelleZo.Sequence.Activities;
using SelleZo.Sequence.Jobs.Activities;

namespace SelleZo.Sequence.Jobs.Listeners.Email.Activities
{
    internal sealed class EmailListenerActivityMessageHandler : JobListenerActivityMessageHandler
    {
        internal EmailListenerActivityMessageHandler(EmailListenerActivity activity, JobListenerActivityMessageHandlerSettings settings)
            : base(activity, settings)
        {
            // The binding is added after the base constructor has already received these settings.
            if (settings.RequiresDuplicateDetection)
            {
                settings.Bindings.Add(new DuplicateDetectionEmailListenerActivityExecutionStep(activity));
            }
        }
    }
}
