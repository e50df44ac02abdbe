/*
 * Hands out the part's texts by key: each property asks one shared ResourceManager for the entry
 * named exactly like the property, in the culture held by Culture. The manager is built on the
 * first read of any text and kept for the life of the process, and it caches the resource sets it
 * loads, so repeated reads do not go back to the assembly. Culture starts null, and a null culture
 * makes GetString use the calling thread's current UI culture, falling back through parent
 * cultures to the neutral resources. Each property reads afresh on every access, so a change to
 * Culture shows in the very next read.
 */
using System.Globalization;
using System.Resources;

namespace SelleZo.Sequence.Jobs
{
    /// <summary>
    /// The part's resource texts (SelleZo.Sequence.Jobs.Rs.resx), read in the culture set here.
    /// </summary>
    internal static class Rs
    {
        /// <summary>
        /// Null until the ResourceManager getter first runs; nothing else in the class assigns it,
        /// so once built it is never replaced or reset.
        /// </summary>
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                // The first reader creates the manager and stores it; every later read takes this
                // branch as false and returns the stored instance.
                if (resourceManager == null)
                {
                    // The base name must equal the manifest name under which the .resx is embedded
                    // in this assembly. The constructor does not open the resources, so a wrong
                    // name fails only at the first GetString, with
                    // MissingManifestResourceException, and not here. Satellite resources for
                    // other cultures are looked up from the same assembly.
                    resourceManager = new ResourceManager("SelleZo.Sequence.Jobs.Rs", typeof(Rs).Assembly);
                }
                return resourceManager;
            }
        }

        /// <summary>
        /// One static value for the whole process and every thread, readable and settable by this
        /// assembly and the friend assemblies that AssemblyInfo names. For example, setting it to
        /// fr-FR makes the next read of TraceJobStarting look first in French resources, then in
        /// the neutral ones; setting it back to null returns to the thread's UI culture.
        /// </summary>
        internal static CultureInfo Culture { get; set; }

        /// <summary>
        /// Every property has this same shape: the string passed to GetString is the key, and the
        /// property's name is only how callers reach it. Renaming a property leaves lookups
        /// working, but changing the quoted key without changing the .resx makes GetString return
        /// null once no culture in the fallback chain holds that key.
        /// </summary>
        internal static string ExCommonArgumentMustBeOfType
        {
            // GetString compares keys case-sensitively here, because the manager's IgnoreCase
            // stays false; a key that differs from the .resx entry only in case is not found.
            get { return ResourceManager.GetString("ExCommonArgumentMustBeOfType", Culture); }
        }

        internal static string ExJobFailedToRecycle
        {
            get { return ResourceManager.GetString("ExJobFailedToRecycle", Culture); }
        }

        internal static string ExJobFailedToStart
        {
            get { return ResourceManager.GetString("ExJobFailedToStart", Culture); }
        }

        /// <summary>
        /// The four ExJobHandlerFactories keys are matched character for character, so each .resx
        /// entry must carry exactly the string written in its getter.
        /// </summary>
        internal static string ExJobHandlerFactoriesCommandTypeIsNotSupported
        {
            get { return ResourceManager.GetString("ExJobHandlerFactoriesCommandTypeIsNotSupported", Culture); }
        }

        internal static string ExJobHandlerFactoriesJobHandlerAttributeMustBeDeclaredOnCommand
        {
            get { return ResourceManager.GetString("ExJobHandlerFactoriesJobHandlerAttributeMustBeDeclaredOnCommand", Culture); }
        }

        internal static string ExJobHandlerFactoriesJobHandlerHasNoApplicableConstructor
        {
            get { return ResourceManager.GetString("ExJobHandlerFactoriesJobHandlerHasNoApplicableConstructor", Culture); }
        }

        internal static string ExJobHandlerFactoriesJobHandlerTypeCanntBeResolved
        {
            get { return ResourceManager.GetString("ExJobHandlerFactoriesJobHandlerTypeCanntBeResolved", Culture); }
        }

        internal static string ExJobHandlerFactoriesJobHandlerTypeIsNotSupported
        {
            get { return ResourceManager.GetString("ExJobHandlerFactoriesJobHandlerTypeIsNotSupported", Culture); }
        }

        internal static string ExJobHostComponentFactoryFailedToLoadComponentType
        {
            get { return ResourceManager.GetString("ExJobHostComponentFactoryFailedToLoadComponentType", Culture); }
        }

        /// <summary>
        /// No text is stored in the class itself, so a missing .resx entry yields null rather than
        /// a default message; code that builds an exception from it gets a null message.
        /// </summary>
        internal static string ExJobHostDataProviderRequired
        {
            get { return ResourceManager.GetString("ExJobHostDataProviderRequired", Culture); }
        }

        internal static string ExJobManagerJobDoesntExist
        {
            get { return ResourceManager.GetString("ExJobManagerJobDoesntExist", Culture); }
        }

        internal static string ExJobManagerMustBeOpen
        {
            get { return ResourceManager.GetString("ExJobManagerMustBeOpen", Culture); }
        }

        internal static string ExJobStoreJobDoesntExist
        {
            get { return ResourceManager.GetString("ExJobStoreJobDoesntExist", Culture); }
        }

        internal static string ExTraceFailedToCreateDiagnosticsTraceSource
        {
            get { return ResourceManager.GetString("ExTraceFailedToCreateDiagnosticsTraceSource", Culture); }
        }

        /// <summary>
        /// The Trace keys are fetched exactly as the Ex keys are; nothing here tells the two groups
        /// apart, so the same Culture and the same fallback apply to both.
        /// </summary>
        internal static string TraceJobCompletedWithError
        {
            get { return ResourceManager.GetString("TraceJobCompletedWithError", Culture); }
        }

        internal static string TraceJobFailedToRecycle
        {
            get { return ResourceManager.GetString("TraceJobFailedToRecycle", Culture); }
        }

        internal static string TraceJobFailedToStart
        {
            get { return ResourceManager.GetString("TraceJobFailedToStart", Culture); }
        }

        internal static string TraceJobHistoryManagerFailedToUpdateJobCompleted
        {
            get { return ResourceManager.GetString("TraceJobHistoryManagerFailedToUpdateJobCompleted", Culture); }
        }

        internal static string TraceJobHistoryManagerFailedToUpdateJobStarted
        {
            get { return ResourceManager.GetString("TraceJobHistoryManagerFailedToUpdateJobStarted", Culture); }
        }

        internal static string TraceJobHostClosed
        {
            get { return ResourceManager.GetString("TraceJobHostClosed", Culture); }
        }

        internal static string TraceJobHostClosing
        {
            get { return ResourceManager.GetString("TraceJobHostClosing", Culture); }
        }

        /// <summary>
        /// Each read goes through the shared manager, so the text returned can change between two
        /// reads if Culture is changed in between, even within one operation.
        /// </summary>
        internal static string TraceJobHostComponentClosing
        {
            get { return ResourceManager.GetString("TraceJobHostComponentClosing", Culture); }
        }

        internal static string TraceJobHostComponentOpening
        {
            get { return ResourceManager.GetString("TraceJobHostComponentOpening", Culture); }
        }

        internal static string TraceJobHostFailedToCloseComponent
        {
            get { return ResourceManager.GetString("TraceJobHostFailedToCloseComponent", Culture); }
        }

        internal static string TraceJobHostFailedToGetHostMetadata
        {
            get { return ResourceManager.GetString("TraceJobHostFailedToGetHostMetadata", Culture); }
        }

        internal static string TraceJobHostFailedToOpenComponent
        {
            get { return ResourceManager.GetString("TraceJobHostFailedToOpenComponent", Culture); }
        }

        internal static string TraceJobHostOpened
        {
            get { return ResourceManager.GetString("TraceJobHostOpened", Culture); }
        }

        internal static string TraceJobHostOpening
        {
            get { return ResourceManager.GetString("TraceJobHostOpening", Culture); }
        }

        internal static string TraceJobManagerActionProcessed
        {
            get { return ResourceManager.GetString("TraceJobManagerActionProcessed", Culture); }
        }

        internal static string TraceJobManagerActionProcessing
        {
            get { return ResourceManager.GetString("TraceJobManagerActionProcessing", Culture); }
        }

        internal static string TraceJobManagerChangeListenerFailed
        {
            get { return ResourceManager.GetString("TraceJobManagerChangeListenerFailed", Culture); }
        }

        internal static string TraceJobManagerChangeListenerTriggered
        {
            get { return ResourceManager.GetString("TraceJobManagerChangeListenerTriggered", Culture); }
        }

        internal static string TraceJobManagerClosed
        {
            get { return ResourceManager.GetString("TraceJobManagerClosed", Culture); }
        }

        /// <summary>
        /// Like the others, this getter does no formatting; the string is returned as stored in the
        /// resources for the resolved culture.
        /// </summary>
        internal static string TraceJobManagerClosing
        {
            get { return ResourceManager.GetString("TraceJobManagerClosing", Culture); }
        }

        internal static string TraceJobManagerFailedToActivateJob
        {
            get { return ResourceManager.GetString("TraceJobManagerFailedToActivateJob", Culture); }
        }

        internal static string TraceJobManagerFailedToDeactivateJob
        {
            get { return ResourceManager.GetString("TraceJobManagerFailedToDeactivateJob", Culture); }
        }

        internal static string TraceJobManagerFailedToProcessAction
        {
            get { return ResourceManager.GetString("TraceJobManagerFailedToProcessAction", Culture); }
        }

        internal static string TraceJobManagerFailedToProcessStoreAction
        {
            get { return ResourceManager.GetString("TraceJobManagerFailedToProcessStoreAction", Culture); }
        }

        internal static string TraceJobManagerJobActivating
        {
            get { return ResourceManager.GetString("TraceJobManagerJobActivating", Culture); }
        }

        internal static string TraceJobManagerJobDeactivating
        {
            get { return ResourceManager.GetString("TraceJobManagerJobDeactivating", Culture); }
        }

        internal static string TraceJobManagerJobSuspended
        {
            get { return ResourceManager.GetString("TraceJobManagerJobSuspended", Culture); }
        }

        internal static string TraceJobManagerLoaded
        {
            get { return ResourceManager.GetString("TraceJobManagerLoaded", Culture); }
        }

        internal static string TraceJobManagerLoading
        {
            get { return ResourceManager.GetString("TraceJobManagerLoading", Culture); }
        }

        internal static string TraceJobManagerOpened
        {
            get { return ResourceManager.GetString("TraceJobManagerOpened", Culture); }
        }

        internal static string TraceJobManagerOpening
        {
            get { return ResourceManager.GetString("TraceJobManagerOpening", Culture); }
        }

        internal static string TraceJobRecycling
        {
            get { return ResourceManager.GetString("TraceJobRecycling", Culture); }
        }

        internal static string TraceJobStarting
        {
            get { return ResourceManager.GetString("TraceJobStarting", Culture); }
        }

        internal static string TraceJobStatusChanged
        {
            get { return ResourceManager.GetString("TraceJobStatusChanged", Culture); }
        }

        internal static string TraceJobStopping
        {
            get { return ResourceManager.GetString("TraceJobStopping", Culture); }
        }

        /// <summary>
        /// The last of the Trace keys; like every other getter it calls the ResourceManager
        /// property, which builds the manager if no text has been read yet.
        /// </summary>
        internal static string TraceJobStoreFailedToDeserializeJobDefinition
        {
            get { return ResourceManager.GetString("TraceJobStoreFailedToDeserializeJobDefinition", Culture); }
        }
    
        /// <summary>
        /// Placed after the Trace keys instead of among the other Ex keys; the order of members has
        /// no effect on lookup, which uses only the key string.
        /// </summary>
        internal static string ExServiceNotAvailable
        {
            get { return ResourceManager.GetString("ExServiceNotAvailable", Culture); }
        }
    }
}
