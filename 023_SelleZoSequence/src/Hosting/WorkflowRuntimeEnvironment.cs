/*
 * Process-wide facade that tracks the workflow runtimes created in this AppDomain and drives their
 * shutdown. Only one instance may exist at a time, and the static members go through its static
 * reference; until it exists they do nothing or return null or false. Initialize must run before
 * shutdown, since it creates the thread-pool callbacks and sets the manager. That manager is
 * notified when the environment activates, when shutdown starts and when it completes. Shutdown
 * either forces every runtime down at once or first tries soft shutdowns with retries. It then
 * unloads the AppDomain for a remote environment, or otherwise releases the static slot.
 */
namespace SelleZo.Sequence.Hosting {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Runtime.Remoting;
    using System.Threading;
    using SelleZo.Sequence.Configuration;
    using SelleZo.Sequence.ComponentModel;
    using SelleZo.Sequence.Diagnostics;
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Provides runtime environment facade exposed to the host.
    /// Once created, each environment instance registers itself globally so from this time onwards it is
    /// possible to retrieve environment facade without environment name.
    /// </summary>
    public sealed class WorkflowRuntimeEnvironment : MarshalByRefObject {

        /// <summary>
        /// The single live environment. The constructor sets it, and ShutdownAppDomain clears it
        /// for a non-remote environment, after which a new one can be constructed.
        /// </summary>
        private static WorkflowRuntimeEnvironment environment;
        private string environmentName;
        private WorkflowRuntimeManager manager;
        /// <summary>
        /// Registered runtimes, each stored as both key and value; only the keys are read. Inserts,
        /// removals and the key snapshots in the shutdown methods all happen under lock(this).
        /// </summary>
        private Hashtable runtimeCache;
        /// <summary>
        /// When true, shutdown ends by unloading the current AppDomain on a thread-pool thread
        /// instead of notifying the manager directly. Initialize sets it.
        /// </summary>
        private bool isRemote;
        /// <summary>
        /// Set once, under lock, by ShutdownInternal; from then on RegisteRuntimeInternal refuses
        /// new runtimes.
        /// </summary>
        private bool shutdownInitated;
        private WaitCallback initiateShutdownWorkItemCallback;
        private WaitCallback appDomainUnloadCallback;
        private EventHandler onAppDomainUnload;

        /// <summary>
        /// Creates a new instance of the <see cref="WorkflowRuntimeEnvironment"/>.
        /// Once created, the instance will register itself in a global registry, so it may be accessed
        /// without knowing the name of the environment.
        /// </summary>
        public WorkflowRuntimeEnvironment() : base() {
            // A second construction fails until ShutdownAppDomain clears the static reference.
            if (environment != null) {
                throw ThrowUtil.OnlyOneWorkflowRuntimeEnvironmentCanBeCreated();
            }

            environment = this;
            this.runtimeCache = new Hashtable();
        }

        /// <summary>
        /// Returns license context.
        /// </summary>
        public static LicenseContext LicenseContext {
            get {
                // Returns null when no engine context is current or the host application does not
                // implement ILicenseProvider. Otherwise each read calls CreateContext again.
                WorkflowEngineContext context = WorkflowEngineContext.Current;

                if (context != null) {
                    ILicenseProvider licenseProvider = context.RuntimeContext.Host.Application as ILicenseProvider;
                    if (licenseProvider != null) {
                        return licenseProvider.CreateContext();
                    }
                }

                return null;
            }
        }

        internal static bool IsHosted {
            get {
                return (environment != null);
            }
        }

        internal static string EnvironmentName {
            get {
                return IsHosted
                            ?
                        environment.environmentName
                            :
                        null;
            }
        }

        /// <summary>
        /// Reads false when no environment exists, so code outside a hosted environment never sees
        /// a shutdown in progress.
        /// </summary>
        internal static bool ShutdownInitated {
            get {
                return IsHosted
                            ?
                        environment.shutdownInitated
                            :
                        false;
            }
        }

        /// <summary>
        /// Obtains a lifetime service object to control the lifetime policy for this instance.
        /// </summary>
        /// <returns>An object of type <see cref="ILease"/> used to control the lifetime policy for this instance.</returns>
        public override object InitializeLifetimeService() {
            // Returning null gives the remoting lease no expiry, so the proxy stays valid for as
            // long as remote callers use it.
            return null;
        }

        internal static WorkflowRuntimeManager GetRuntimeManager() {
            return IsHosted
                        ?
                    environment.manager
                        :
                    null;
        }

        /// <summary>
        /// Silently ignored when no environment exists, so runtimes can run without hosting.
        /// </summary>
        internal static void RegisterRuntime(WorkflowRuntime instance) {
            if (IsHosted) {
                environment.RegisteRuntimeInternal(instance);
            }
        }

        internal static void UnregisterRuntime(WorkflowRuntime instance) {
            if (IsHosted) {
                environment.UnregisterRuntimeInternal(instance);
            }
        }

        internal void Initialize(string environmentName, WorkflowRuntimeManager manager, bool isRemote) {
            this.environmentName = environmentName;
            this.manager = manager;
            this.isRemote = isRemote;
            // The callbacks are created once here and reused later by ShutdownInternal and
            // ShutdownAppDomain, so both of those depend on Initialize having run.
            this.initiateShutdownWorkItemCallback = new WaitCallback(InitiateShutdownWorkItemCallback);

            // Only a remote environment hooks DomainUnload. If the domain unloads by another
            // route, the handler still forces the runtimes down and tells the manager.
            if (isRemote) {
                this.onAppDomainUnload = new EventHandler(this.OnAppDomainUnload);
                Thread.GetDomain().DomainUnload += this.onAppDomainUnload;

                this.appDomainUnloadCallback = new WaitCallback(UnloadAppDomain);
            }

            // The manager is notified only after every field has been set.
            this.manager.OnWorkflowRuntimeEnvironmentActivated(this.environmentName);
        }

        internal object CreateInstanceInternal(Type type, params object[] args) {
            return Activator.CreateInstance(type, args);
        }

        internal object CreateRemoteInstanceInternal(Type type, params object[] args) {
            // Wraps the new instance in an ObjectHandle and unwraps it at once, returning the
            // created object.
            return new ObjectHandle(this.CreateInstanceInternal(type, args)).Unwrap();
        }

        internal void RegisteRuntimeInternal(WorkflowRuntime instance) {
            // The shutdown flag is set under this same lock. Taking the lock first makes the check
            // and the insert atomic, so no runtime is added once shutdown has begun.
            lock (this) {
                this.EnsureState();

                // Indexer assignment makes registering the same runtime twice harmless.
                this.runtimeCache[instance] = instance;
            }
        }

        internal void UnregisterRuntimeInternal(WorkflowRuntime instance) {
            lock (this) {
                // Removing a runtime that is not registered does nothing.
                this.runtimeCache.Remove(instance);
            }
        }

        internal void ShutdownInternal(bool immediate) {
            // Unlocked fast path, with the flag checked again under the lock. Example: two threads
            // both see false and enter, but only the one that takes the lock first sets initiate
            // and proceeds. All later calls do nothing, including calls with immediate true.
            if (!this.shutdownInitated) {
                bool initiate = false;

                lock (this) {
                    if (!this.shutdownInitated) {
                        initiate = true;
                        this.shutdownInitated = true;
                    }
                }

                if (initiate) {
                    // The manager hears of the shutdown before any runtime is stopped.
                    this.manager.OnWorkflowRuntimeEnvironmentShutdownInitiated(this.environmentName);

                    if (immediate) {
                        // Runs synchronously on the caller's thread.
                        this.ShutdownImmediate();
                    }
                    else {
                        // A soft shutdown is handed to the thread pool, so this call returns at
                        // once.
                        ThreadPool.QueueUserWorkItem(this.initiateShutdownWorkItemCallback);
                    }
                }
            }
        }

        /// <summary>
        /// Soft path: with nothing registered it goes straight to ShutdownAppDomain. Otherwise
        /// runtimes get the configured retries, and if any remain it falls back to
        /// ShutdownImmediate.
        /// </summary>
        private void InitiateShutdownWorkItemCallback(object state) {
            // user thread pool and give the opportunity to the active runtimes to shutdown
            // also see - ShutdownAllRuntimesWithRetry
            if (this.runtimeCache.Count == 0) {
                this.ShutdownAppDomain();
                return;
            }

            this.ShutdownAllRuntimes(false);

            if (this.runtimeCache.Count == 0) {
                this.ShutdownAppDomain();
                return;
            }

            // no more "soft" shutdown callbacks, so simulate immediate shutdown here
            this.ShutdownImmediate();
        }

        /// <summary>
        /// Runtimes still registered after the forced pass are dropped by replacing the table, so
        /// ShutdownAppDomain runs on both branches.
        /// </summary>
        private void ShutdownImmediate() {
            if (this.runtimeCache.Count != 0) {
                this.ShutdownAllRuntimes(true);
            }

            if (this.runtimeCache.Count == 0) {
                // clean shutdown
                this.ShutdownAppDomain();
            }
            else {
                // some runtimes did not shut down; drop them and continue with the unload
                this.runtimeCache = new Hashtable();
                this.ShutdownAppDomain();
            }
        }

        /// <summary>
        /// Shuts down all runtimes. Ignore exceptions.
        /// </summary>
        private void ShutdownAllRuntimes(bool immediate) {
            if (immediate) {
                if (this.runtimeCache.Count > 0) {
                    // Keys are copied under the lock and Shutdown is called outside it. The table
                    // is therefore not enumerated while it changes, and no runtime shuts down
                    // while lock(this) is held.
                    var cache = new List<WorkflowRuntime>();
                    lock (this) {
                        foreach (WorkflowRuntime runtime in this.runtimeCache.Keys) {
                            cache.Add(runtime);
                        }
                    }

                    foreach (WorkflowRuntime runtime in cache) {
                        try {
                            runtime.Shutdown(immediate);
                        }
                        catch (Exception ex) {
                            // A failing runtime is traced and the loop goes on with the rest.
                            DiagnosticUtility.Host.TraceErrorData(ex);
                        }
                    }

                    cache = null;
                }
            }
            else {
                ShutdownAllRuntimesWithRetry();
            }
        }

        /// <summary>
        /// Shuts down all runtimes and, if not shut down, waits for some time.
        /// Attempts to shut down again.
        /// Continues until shut down or the number of attempts is exceeded.
        /// Ignores exceptions.
        /// </summary>
        private void ShutdownAllRuntimesWithRetry() {
            // The loop makes RetryAttempts plus one passes at most. Example: RetryAttempts 2 and
            // RetryDelay 5 seconds run passes with current 0, 1 and 2. Each pass that leaves a
            // runtime registered is followed by a 5 second sleep, giving at most 3 passes and 15
            // seconds of waiting. RetryAttempts 0 gives a single pass.
            var host = ConfigUtil.GetHost();

            // shutdown with retry
            int retry = host.RetryAttempts;
            TimeSpan delay = host.RetryDelay;
            int current = 0;

            do {
                var cache = new List<WorkflowRuntime>();
                lock (this) {
                    foreach (WorkflowRuntime runtime in this.runtimeCache.Keys) {
                        cache.Add(runtime);
                    }
                }

                foreach (WorkflowRuntime runtime in cache) {
                    try {
                        runtime.Shutdown(false);
                    }
                    catch (Exception ex) {
                        DiagnosticUtility.Host.TraceErrorData(ex);
                    }
                }

                cache = null;

                // Count is read without the lock; an empty table ends the loop early with no
                // sleep.
                if (this.runtimeCache.Count == 0) {
                    break;
                }
                else {
                    Thread.Sleep(delay);
                }

                current++;
            }
            while (current <= retry);
        }

        private void ShutdownAppDomain() {
            if (this.isRemote) {
                // The unload runs on a thread-pool thread, not on the caller's.
                ThreadPool.QueueUserWorkItem(this.appDomainUnloadCallback);
            }
            else {
                this.manager.OnWorkflowRuntimeEnvironmentShutdownComplete(environmentName);
                // Clearing the static reference makes IsHosted false and lets a new environment be
                // constructed.
                environment = null;
            }
        }

        private void UnloadAppDomain(object state) {
            // The loop has no normal exit. CannotUnloadAppDomainException is swallowed and the
            // unload retried at once. Any other exception is traced and rethrown, which ends the
            // work item.
            while (true) {
                try {
                    AppDomain.Unload(Thread.GetDomain());
                }
                catch (CannotUnloadAppDomainException) {
                }
                catch (Exception ex) {
                    DiagnosticUtility.Host.TraceErrorData(ex);
                    throw;
                }
            }
        }

        private void OnAppDomainUnload(object unusedObject, EventArgs unusedEventArgs) {
            // Unsubscribing first keeps the handler from running twice.
            Thread.GetDomain().DomainUnload -= this.onAppDomainUnload;

            // Forced pass, since the domain is already unloading and no retries are attempted
            // here.
            this.ShutdownAllRuntimes(true);
            this.manager.OnWorkflowRuntimeEnvironmentShutdownComplete(environmentName);
        }

        private void EnsureState() {
            if (this.shutdownInitated) {
                throw ThrowUtil.WorkflowRuntimeEnvironmentShuttingDown();
            }
        }


    }
}
