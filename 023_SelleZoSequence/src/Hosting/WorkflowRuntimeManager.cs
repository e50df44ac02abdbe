/*
 * Keeps one process-wide manager that creates, caches and shuts down workflow runtime
 * environments, each stored under a string name. The environment for the current AppDomain always
 * has the same fixed name, so it is created once and then reused. Each remote environment gets a
 * new AppDomain and a numbered name. Environments report back through the
 * OnWorkflowRuntimeEnvironment callbacks, which update the active count and remove shutting-down
 * entries from the cache. ShutdownAll relies on that count to know when to stop waiting.
 */
using System;
using System.Collections;
using System.Security.Policy;
using System.Threading;

using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Hosting
{
    /// <summary>
    /// Provides access to workflow runtime environments.
    /// </summary>
    public sealed class WorkflowRuntimeManager : MarshalByRefObject
    {
        /// <summary>
        /// Set once by GetRuntimeManager, either to a manager obtained from the hosting environment
        /// or to a new one.
        /// </summary>
        static WorkflowRuntimeManager manager;
        /// <summary>
        /// Interlocked.Increment returns the incremented value, so the first remote environment is
        /// named sequence.environment1, leaving environment0 for the current AppDomain.
        /// </summary>
        static int envCount = 0;
        static object lockObject = new object();

        /// <summary>
        /// Keyed by environment name; the constructor makes lookups case-insensitive.
        /// </summary>
        Hashtable environmentCache;
        /// <summary>
        /// Changed only through Interlocked by the activation and shutdown-complete callbacks, and
        /// polled by ShutdownAll.
        /// </summary>
        int activeEnvironmentsCount;
        /// <summary>
        /// Once set by ShutdownAll, shutdown-initiated callbacks no longer touch the cache while it
        /// is being enumerated and replaced.
        /// </summary>
        bool shutdownInProgress;

        private WorkflowRuntimeManager()
        {
            environmentCache = new Hashtable(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Creates a lifetime service object to control the object's lifetime policy.
        /// </summary>
        /// <returns></returns>
        public override object InitializeLifetimeService()
        {
            // A null lease keeps this remoted object alive for as long as the AppDomain lives.
            return null;
        }

        /// <summary>
        /// Shuts down all workflow runtime environments.
        /// </summary>
        /// <param name="immediate"></param>
        public void ShutdownAll(bool immediate)
        {
            // The flag is set before the lock and never cleared, so cache removals stay suppressed
            // for the rest of this manager's life.
            shutdownInProgress = true;
            lock (this)
            {
                foreach (DictionaryEntry pair in environmentCache)
                {
                    ((WorkflowRuntimeEnvironment)pair.Value).ShutdownInternal(immediate);
                }
                // Every environment is dropped at once instead of waiting for each one's callback
                // to remove it.
                environmentCache = new Hashtable();
            }

            if (!immediate)
            {
                // Wait for shutdown to complete...
                WorkflowEngineHostConfigurationSection hostConfig = ConfigUtil.GetHost();
                double shutdownTimeout = hostConfig.ShutdownTimeout.TotalSeconds;
                int retryAttempts = hostConfig.RetryAttempts;
                double retryDelay = hostConfig.RetryDelay.TotalSeconds;
                // The wait covers the first attempt plus every retry. For example, a 30 second
                // timeout, 2 retries and a 5 second delay give 30 + 2 × (30 + 5) = 100 seconds.
                var timeoutHelper = new TimeoutHelper(TimeSpan.FromSeconds(shutdownTimeout + (retryAttempts * (shutdownTimeout + retryDelay))));
                // This loop polls every 100 ms and returns silently when the time runs out, even
                // if some environments are still active.
                while (activeEnvironmentsCount > 0 && !timeoutHelper.IsExpired)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Shuts down a given workflow runtime environment, if not yet shut down.
        /// </summary>
        /// <param name="applicationName"></param>
        /// <param name="immediate"></param>
        public void ShutdownApplication(string applicationName, bool immediate)
        {
            Guard.ArgumentNotNull("environmentName", applicationName);
            // An unknown name finds nothing, and the call then does nothing.
            WorkflowRuntimeEnvironment environment = GetEnvironment(applicationName);
            if (environment != null)
            {
                environment.ShutdownInternal(immediate);
            }
        }

        /// <summary>
        /// Returns the WorkflowRuntimeManager singleton instance.
        /// </summary>
        /// <returns></returns>
        public static WorkflowRuntimeManager GetRuntimeManager()
        {
            // Double-checked locking ensures that only one thread creates the singleton.
            if (manager == null)
            {
                lock (lockObject)
                {
                    if (manager == null)
                    {
                        if (WorkflowRuntimeEnvironment.IsHosted) // We are being hosted inside a BHS
                        {
                            manager = WorkflowRuntimeEnvironment.GetRuntimeManager();
                        }

                        // Also reached when the hosted lookup returned no manager, so a manager
                        // always exists after this block.
                        if (manager == null) // We are the BHS
                        {
                            manager = new WorkflowRuntimeManager();
                        }
                    }
                }
            }
            return manager;
        }

        internal WorkflowRuntimeEnvironment CreateEnvironment()
        {
            WorkflowRuntimeEnvironment environment = null;
            lock (this)
            {
                // The name is constant, so every call after the first returns the same cached
                // environment.
                string environmentName = GetEnvironmentNameForCurrentAppDomain();
                environment = environmentCache[environmentName] as WorkflowRuntimeEnvironment;
                if (environment == null)
                {
                    // Create an environment object in the current AppDomain
                    environment = new WorkflowRuntimeEnvironment();
                    environment.Initialize(environmentName, this, false);
                    environmentCache[environmentName] = environment;
                    DiagnosticUtility.Host.WorkflowRuntimeEnvironmentCreated(environmentName);
                }
            }
            return environment;
        }

        internal WorkflowRuntimeEnvironment CreateRemoteEnvironment()
        {
            AppDomainSetup hostDomainSetup = new AppDomainSetup();
            AppDomainSetup currentDomainSetup = AppDomain.CurrentDomain.SetupInformation;
            hostDomainSetup.ApplicationName = currentDomainSetup.ApplicationName;
            hostDomainSetup.ApplicationBase = currentDomainSetup.ApplicationBase;
            hostDomainSetup.ConfigurationFile = currentDomainSetup.ConfigurationFile;
            hostDomainSetup.DynamicBase = currentDomainSetup.DynamicBase;
            hostDomainSetup.LicenseFile = currentDomainSetup.LicenseFile;
            hostDomainSetup.LoaderOptimization = currentDomainSetup.LoaderOptimization;
            hostDomainSetup.PrivateBinPath = currentDomainSetup.PrivateBinPath;
            hostDomainSetup.PrivateBinPathProbe = currentDomainSetup.PrivateBinPathProbe;
            // The new domain copies the current domain's setup but always enables shadow copying.
            hostDomainSetup.ShadowCopyFiles = "true";

            // The counter advances even if creating the domain fails below, so numbers can be
            // skipped.
            string environmentName = GetEnvironmentNameForNewAppDomain();
            AppDomain hostDomain = null;
            try
            {
                hostDomain = AppDomain.CreateDomain(environmentName, null, hostDomainSetup);
            }
            catch (Exception ex)
            {
                throw ThrowUtil.UnableToCreateApplicationDomainForHost(ex);
            }

            System.Runtime.Remoting.ObjectHandle objectHandle = null;
            // The environment is created inside this scope, which reverts to the process identity
            // while it lasts.
            using (SecurityManager.RevertToSelf()) // create a remote environment using full trust
            {
                try
                {
                    Type rtEnvType = typeof(WorkflowRuntimeEnvironment);

                    objectHandle = hostDomain.CreateInstance(rtEnvType.Module.Assembly.FullName, rtEnvType.FullName);
                }
                finally
                {
                    // The new domain is unloaded when CreateInstance failed, so the exception
                    // propagates without leaving an unused domain behind.
                    if (objectHandle == null)
                    {
                        AppDomain.Unload(hostDomain);
                    }

                }
            }

            var environment = (objectHandle != null) ? objectHandle.Unwrap() as WorkflowRuntimeEnvironment : null;
            if (environment == null)
            {
                throw ThrowUtil.UnableToCreateWorkflowRuntimeEnvironment();
            }

            // The environment is initialized as remote before it is cached, so lookups only ever
            // see initialized environments.
            environment.Initialize(environmentName, this, true);

            lock (this)
            {
                environmentCache[environmentName] = environment;
                DiagnosticUtility.Host.WorkflowRuntimeEnvironmentCreated(environmentName);
            }

            return environment;
        }

        internal void OnWorkflowRuntimeEnvironmentShutdownComplete(string environmentName)
        {
            Interlocked.Decrement(ref activeEnvironmentsCount);
            DiagnosticUtility.Host.WorkflowRuntimeEnvironmentShuttedDown(environmentName);
        }

        internal void OnWorkflowRuntimeEnvironmentActivated(string environmentName)
        {
            Interlocked.Increment(ref activeEnvironmentsCount);
        }

        internal void OnWorkflowRuntimeEnvironmentShutdownInitiated(string environmentName)
        {
            if (!shutdownInProgress)
            {
                lock (this)
                {
                    // Removal only happens when the entry still exists; a repeated or unknown name
                    // is ignored.
                    if (environmentCache[environmentName] is WorkflowRuntimeEnvironment)
                    {
                        environmentCache.Remove(environmentName);
                    }
                }
                DiagnosticUtility.Host.WorkflowRuntimeEnvironmentIsShuttingDown(environmentName);
            }
        }

        string GetEnvironmentNameForCurrentAppDomain()
        {
            return "sequence.environment0";
        }

        string GetEnvironmentNameForNewAppDomain()
        {
            // For example, the third remote environment created is named sequence.environment3.
            return string.Format("sequence.environment{0}", Interlocked.Increment(ref envCount));
        }

        WorkflowRuntimeEnvironment GetEnvironment(string environmentName)
        {
            lock (this)
            {
                return environmentCache[environmentName] as WorkflowRuntimeEnvironment;
            }
        }
    }
}
