/*
 * Gives typed access to the runtime's localized strings. Each property looks up its own key in one
 * embedded resource set, through a ResourceManager created on first use, in the culture held by
 * Culture. Two of the strings are exception templates that ThrowUtil fills in; the others are
 * trace texts.
 */
using System.Globalization;
using System.Resources;

namespace SelleZo.Sequence.Jobs.Runtime
{
    /// <summary>
    /// The part's resource texts (SelleZo.Sequence.Jobs.Runtime.RuntimeRs.resx), read in the culture set here.
    /// </summary>
    internal static class RuntimeRs
    {
        /// <summary>
        /// Created on the first read of ResourceManager and reused by every property after that.
        /// </summary>
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                {
                    // The base name must match the embedded resource's full name in this assembly.
                    // Otherwise every GetString throws MissingManifestResourceException.
                    resourceManager = new ResourceManager("SelleZo.Sequence.Jobs.Runtime.RuntimeRs", typeof(RuntimeRs).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// When null, each lookup uses the current UI culture. Setting it changes the text of every
        /// property read afterwards.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        internal static string ExJobListenerActivityComponentFailedToActivateBecauseActivityDoesntExist
        {
            // GetString returns null when the key is in neither the culture's resources nor its
            // fallbacks.
            get { return ResourceManager.GetString("ExJobListenerActivityComponentFailedToActivateBecauseActivityDoesntExist", Culture); }
        }

        internal static string ExJobListenerActivityComponentFailedToActivateBecauseWorkflowDoesntExist
        {
            // ThrowUtil passes the activity id and then the workflow id as format arguments to
            // this template.
            get { return ResourceManager.GetString("ExJobListenerActivityComponentFailedToActivateBecauseWorkflowDoesntExist", Culture); }
        }

        /// <summary>
        /// The trace texts are returned unformatted; any placeholders are filled by their callers.
        /// </summary>
        internal static string TraceJobListenerActivityAcknowledgementQueueInitializing
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityAcknowledgementQueueInitializing", Culture); }
        }

        internal static string TraceJobListenerActivityComponentFailedToActivateBecauseJobDoesntExist
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityComponentFailedToActivateBecauseJobDoesntExist", Culture); }
        }

        internal static string TraceJobListenerActivityListenerCreating
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerCreating", Culture); }
        }

        internal static string TraceJobListenerActivityListenerDeactivating
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerDeactivating", Culture); }
        }

        internal static string TraceJobListenerActivityListenerStarting
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerStarting", Culture); }
        }

        internal static string TraceJobListenerActivityListenerStopping
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerStopping", Culture); }
        }

        internal static string TraceJobListenerActivityListenerUnableToExecuteBecauseActivityDoesntExist
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerUnableToExecuteBecauseActivityDoesntExist", Culture); }
        }

        internal static string TraceJobListenerActivityListenerUnableToExecuteBecauseActivityIsNotEnabled
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerUnableToExecuteBecauseActivityIsNotEnabled", Culture); }
        }

        internal static string TraceJobListenerActivityListenerUnableToExecuteBecauseAssociatedJobNameWasChanged
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerUnableToExecuteBecauseAssociatedJobNameWasChanged", Culture); }
        }

        internal static string TraceJobListenerActivityListenerUnableToExecuteBecauseWorkflowDoesntExist
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityListenerUnableToExecuteBecauseWorkflowDoesntExist", Culture); }
        }

        /// <summary>
        /// The key string must match the resource name exactly, spelling included. If it is changed
        /// here alone, GetString returns null.
        /// </summary>
        internal static string TraceJobListenerActivityMessageRecieved
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityMessageRecieved", Culture); }
        }

        internal static string TraceJobListenerActivitySendingAcknowledgementMessage
        {
            get { return ResourceManager.GetString("TraceJobListenerActivitySendingAcknowledgementMessage", Culture); }
        }

        internal static string TraceJobListenerActivityTopicSubscriberInitializing
        {
            get { return ResourceManager.GetString("TraceJobListenerActivityTopicSubscriberInitializing", Culture); }
        }
    }
}
