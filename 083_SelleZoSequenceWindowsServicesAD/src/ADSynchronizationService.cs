/*
 * Runs a Windows service that starts a workflow runtime and then two worker threads. One thread
 * keeps this service instance registered through a configured subscriber. The other repeatedly
 * runs a configured Active Directory synchronizer. The subscriber thread sets the shared isActive
 * flag from each subscribe result, and the synchronization thread synchronizes only while that
 * flag is nonzero and the time of day lies outside an optional idle window. Both threads sleep on
 * the shared stopEvent, so OnStop can wake them at once; it sets bAbort, signals, joins both
 * threads, unsubscribes and then shuts the runtime down.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Threading;
using System.Configuration;
using System.Text.RegularExpressions;
using SelleZo.Sequence;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.WindowsServices.ADSS.BuiltinThreads;
using SelleZo.Sequence.WindowsServices.ADSS.Events;
using SelleZo.Sequence.WindowsServices.ADSS.Configuration;
using SelleZo.Sequence.WindowsServices.Subscription.Configuration;
using SelleZo.Sequence.WindowsServices.Subscription.BuiltinTherads;
using SelleZo.Sequence.Runtime;
using EventConfigurationElementCollection = SelleZo.Sequence.WindowsServices.ADSS.Configuration.EventConfigurationElementCollection;
using EventConfigurationElement = SelleZo.Sequence.WindowsServices.ADSS.Configuration.EventConfigurationElement;
using System.Security.Principal;

namespace SelleZo.Sequence.WindowsServices.ADSS
{
    public class ADSynchronizationService : ServiceBase
    {
        /// <summary>
        /// Static, so it is shared by every instance of the class; OnStart replaces it and OnStop
        /// shuts it down.
        /// </summary>
        private static WorkflowRuntime runtime;
        /// <summary>
        /// Reads the engine from the WorkflowRuntime type, not from the runtime field; the
        /// synchronizer and the subscriber both receive this value.
        /// </summary>
        private IWorkflowEngine Engine => WorkflowRuntime.Engine;

        private System.Threading.Thread threadActiveDirectory;
        private System.Threading.Thread threadSubscriber;
        /// <summary>
        /// Set only by OnStop and cleared by OnStart; both worker loops test it before each pass.
        /// </summary>
        private bool bAbort;
        /// <summary>
        /// Holds 1 when the last successful subscribe call reported the instance as added, and 0
        /// otherwise; the subscriber thread writes it through Interlocked and the synchronization
        /// loop reads it.
        /// </summary>
        private int isActive;
        /// <summary>
        /// Created unsignaled, reset in OnStart and set only in OnStop, so every WaitOne on it acts
        /// as a sleep that ends early when the service stops.
        /// </summary>
        private readonly ManualResetEvent stopEvent = new ManualResetEvent(false);

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public ADSynchronizationService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            // Clears the stop state so that a start after a stop begins with running loops.
            this.bAbort = false;
            stopEvent.Reset();
            System.Threading.Thread.CurrentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            // The runtime is started before either worker thread because both threads call into
            // Engine.
            runtime = new WorkflowRuntime();
            runtime.Run(typeof(WorkflowEngine));

            threadSubscriber = new Thread(this.Subscribe);
            threadSubscriber.Start();

            // Delays the synchronization thread by one second after the subscriber thread starts;
            // until a subscribe result sets isActive, the synchronization loop only waits out its
            // interval.
            System.Threading.Thread.Sleep(1000);
            // Start synchronization loop
            threadActiveDirectory = new Thread(this.ActiveDirectory);
            threadActiveDirectory.Start();
            Diagnostics.DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service has been successfully started");
        }

        protected override void OnStop()
        {
            // bAbort is read only at the top of each worker loop, and stopEvent wakes a waiting
            // worker. Both threads are joined before the instance is unregistered.
            this.bAbort = true;
            stopEvent.Set();
            // The CurrentThread checks cover OnStop reached through this.Stop() on the
            // synchronization thread after a failure, where that thread would otherwise wait on
            // itself forever.
            if (threadSubscriber != null && threadSubscriber != Thread.CurrentThread) threadSubscriber.Join();
            if (threadActiveDirectory != null && threadActiveDirectory != Thread.CurrentThread) threadActiveDirectory.Join();
            // Runs after the joins, so the subscriber thread can no longer register the instance
            // again afterwards.
            Unsubscribe();
            runtime.Shutdown();

            Diagnostics.DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service has been successfully stopped");
        }

        /// <summary>
        /// Attaches handler objects named in the event configuration section to the synchronizer's
        /// two cycle events. Each element's Type is created through its parameterless constructor,
        /// and the 'as' casts give null instead of throwing when the interface is missing, so such
        /// elements are logged and skipped. Unknown event names are ignored. Any exception ends the
        /// loop, so elements after the failing one are not attached; it is logged and not rethrown.
        /// </summary>
        private void LoadEventAssemblies(IADSynchronizatorEx synchronizator)
        {
            try
            {
                EventConfigurationElementCollection eventConfigurationElementCollection = EventConfigurationSection.Config.ElementCollection;
                if (eventConfigurationElementCollection != null)
                {
                    foreach (EventConfigurationElement element in eventConfigurationElementCollection)
                    {
                        switch (element.EventName)
                        {
                            case "OnBeforeSynchronizationCycleStarted":
                                IBeforeSynchronizationCycleStarted brefore = Activator.CreateInstance(element.Type) as IBeforeSynchronizationCycleStarted;
                                if (brefore != null)
                                {
                                    synchronizator.BeforeSynchronizationCycleStarted += new EventHandler(brefore.OnBeforeSynchronizationCycleStarted);
                                }
                                else
                                {
                                    string errorMessage = element.Type.FullName + " does not implement SelleZo.WindowsServices.ADSS.Event.IBeforeSynchronizationCycleStarted interface.";
                                    Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                                    Diagnostics.DiagnosticUtility.EventLog.LogError(errorMessage);
                                }
                                break;
                            case "OnAfterSynchronizationCycleCompleted":
                                IAfterSynchronizationCycleCompleted after= Activator.CreateInstance(element.Type) as IAfterSynchronizationCycleCompleted;
                                if (after != null)
                                {
                                    synchronizator.AfterSynchronizationCycleCompleted += new EventHandler(after.OnAfterSynchronizationCycleCompleted);
                                }
                                else
                                {
                                    string errorMessage = element.Type.FullName + " does not implement SelleZo.WindowsServices.ADSS.Event.IAfterSynchronizationCycleCompleted interface.";
                                    Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                                    Diagnostics.DiagnosticUtility.EventLog.LogError(errorMessage);
                                }
                                break;
                            default:
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\nLoading custom event handlers assemblies infos from the configuration file.\n" + ex.Message;
                Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                Diagnostics.DiagnosticUtility.EventLog.LogError(errorMessage);
            }
        }

        /// <summary>
        /// Body of the synchronization thread. It reads its settings once and validates the idle
        /// window. On each pass it then does one of three things: it waits until the idle window
        /// ends, it synchronizes and then waits one interval, or, while the instance is not
        /// subscribed, it only waits one interval.
        /// </summary>
        private void ActiveDirectory()
        {
            ADSynchronizationThreadConfigurationElement config = null;
            int interval = 0;
            // Both bounds stay at MinValue unless valid times are configured; equal bounds disable
            // the idle window below.
            TimeSpan StopSynchLoopsAt = TimeSpan.MinValue;
            TimeSpan StartSynchLoopsAt = TimeSpan.MinValue;
            string STR_StopSynchLoopsAt = string.Empty;
            string STR_StartSynchLoopsAt = string.Empty;
            bool succes = true;
            // Accepts only 24-hour HH:mm, from 00:00 to 23:59, with two digits each.
            Regex rHourMinute = new Regex(@"^([0-1][0-9]|[2][0-3]):([0-5][0-9])$");

            string ouId = null;

            int pageSize = 0;
            double serverPageTimeLimit = 0;
            string domain = string.Empty;
            IADSynchronizator obj = null;
            try
            {
                config = BuiltinThreadsConfigurationSection.Config.ADSyncronization;
                STR_StopSynchLoopsAt = config.StopSynchLoopsAt;
                STR_StartSynchLoopsAt = config.StartSynchLoopsAt;
                // The configured interval is in minutes and is converted to milliseconds for
                // WaitOne; for example, 15 becomes 900000. A value of zero or less skips the loop
                // entirely.
                interval = config.Interval * 1000 * 60;
                pageSize = config.PageSize;
                serverPageTimeLimit = config.ServerPageTimeLimit;
                domain = config.Domain;
                // Load reference
                obj =  Activator.CreateInstance(config.Type) as IADSynchronizator; 
                // Only the extended interface exposes the cycle events, so handlers are loaded
                // only for it.
                if (obj is IADSynchronizatorEx)
                {
                    LoadEventAssemblies((IADSynchronizatorEx)obj);
                }

            }
            catch (Exception ex)
            {
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\nFailed to retrieve interval\n";
                Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                Diagnostics.DiagnosticUtility.EventLog.LogError(errorMessage, ex);
            }

            // The idle window applies only when both times are given and both match the pattern;
            // an invalid value discards both.
            if ((STR_StopSynchLoopsAt.Length > 0) && (STR_StartSynchLoopsAt.Length > 0))
            {
                if (!(rHourMinute.IsMatch(STR_StopSynchLoopsAt)))
                {
                    string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\nInvalid format of stopSynchLoopsAt value.\nThe values of stopSynchLoopsAt and startSynchLoopsAt attributes will be ignored.\n";
                    Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                    succes = false;
                }

                if ((succes) && !(rHourMinute.IsMatch(STR_StartSynchLoopsAt)))
                {
                    string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\nInvalid format of startSynchLoopsAt value.\nThe values of stopSynchLoopsAt and startSynchLoopsAt attributes will be ignored.\n";
                    Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                    succes = false;
                }
                if (succes)
                {
                    // Parses HH:mm as hours and minutes; for example, "22:30" becomes 22:30:00.
                    StopSynchLoopsAt = TimeSpan.Parse(STR_StopSynchLoopsAt);
                    StartSynchLoopsAt = TimeSpan.Parse(STR_StartSynchLoopsAt);
                }
            }

            while (!bAbort && interval > 0)
            {
                if (this.isActive > 0)
                {
                    DateTime now = DateTime.Now;
                    // Time of day to whole seconds, so it compares directly with the two bounds.
                    TimeSpan actualTime = new TimeSpan(now.Hour, now.Minute, now.Second);
                    bool isIdleTime = false;

                    if (StartSynchLoopsAt != StopSynchLoopsAt)
                    {
                        // When start is earlier than stop, the idle time runs from stop through
                        // midnight up to start. For example, with start 06:00 and stop 22:00, the
                        // times 23:00 and 05:00 are idle and 12:00 is not.
                        if (StartSynchLoopsAt < StopSynchLoopsAt)
                        {
                            TimeSpan maxTimeSpanActive = new TimeSpan(0, 23, 59, 59, 999);
                            TimeSpan minTimeSpanActive = new TimeSpan(0, 0, 0);
                            if ((actualTime >= StopSynchLoopsAt && actualTime <= maxTimeSpanActive) || (actualTime >= minTimeSpanActive && actualTime <= StartSynchLoopsAt))
                            {
                                isIdleTime = true;
                            }
                        }
                        else
                        {
                            // When start is later than stop, the idle time is the span between
                            // them within one day. For example, with stop 01:00 and start 05:00,
                            // the time 03:00 is idle.
                            if (actualTime >= StopSynchLoopsAt && actualTime <= StartSynchLoopsAt)
                            {
                                isIdleTime = true;
                            }
                        }
                    }
                    Diagnostics.DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nIsIdleTime = " + isIdleTime.ToString() + ".");
                    if (isIdleTime)
                    {
                        // If start has already passed today, the thread waits until start
                        // tomorrow; otherwise it waits until start today. Both idle checks include
                        // start itself, so the extra second places the wake-up after the boundary.
                        // For example, with start 06:00 at 23:00, the wait is 24h + 6h − 23h + 1s
                        // = 7h00m01s.
                        if (StartSynchLoopsAt < actualTime)
                        {
                            stopEvent.WaitOne((StartSynchLoopsAt.Add(new TimeSpan(24, 0, 0))) - actualTime + new TimeSpan(0, 0, 1));
                        }
                        else
                            stopEvent.WaitOne(StartSynchLoopsAt - actualTime + new TimeSpan(0, 0, 1));

                        Diagnostics.DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nIdle time.");
                    }
                    else
                    {
                        try
                        {
                            // ouId is always null here; the apostrophe app setting is passed as it
                            // is read, and it is null when the setting is absent.
                            obj.Synchronize(this.Engine, domain, ouId, pageSize, serverPageTimeLimit, config.ADUniqueKey,ConfigurationManager.AppSettings["apostrophe"]);
                        }
                        catch
                        {
                            // Any synchronization exception is swallowed. When
                            // StopServiceAfterFailure is set, Stop leads to OnStop on this same
                            // thread, which sets bAbort and stopEvent, so the wait below returns
                            // at once and the loop ends.
                            if (config.StopServiceAfterFailure) this.Stop();
                        }


                        // Waits a full interval after each attempt, whether it succeeded or
                        // failed, unless stop is signalled.
                        stopEvent.WaitOne(interval);
                    }
                }
                else
                {
                    stopEvent.WaitOne(interval);
                }
            }
        }

        /// <summary>
        /// Body of the subscriber thread. It renews this instance's subscription and then waits
        /// half the configured timeout, in minutes, before renewing again. For example, a timeout
        /// of 5 gives a 2-minute pause through integer division, and a timeout of 1 gives no pause.
        /// A failed renewal is logged and the loop goes on. A failure while reading the
        /// configuration or creating the subscriber ends the thread.
        /// </summary>
        private void Subscribe()
        {
            SubscriberThreadConfigurationElement config = null;
            ISubscriber subscriber = null;
            try
            {
                config = BuiltinThreadsConfigurationSection.Config.Subscriber;
                TimeSpan sleep = new TimeSpan(0, config.Timeout / 2, 0);
                subscriber = (ISubscriber)Activator.CreateInstance(config.Type);

                while (!bAbort)
                {

                    Diagnostics.DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nSubscriber process started.\n");
                    try
                    {
                        this.Subscribe(subscriber, config.Id, config.Timeout, config.RetryAttempts);
                    }
                    catch (Exception ex)
                    {
                        string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\nSubscribing Active Directory Synchronization Service instance.\n" + ex.Message;
                        Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                        Diagnostics.DiagnosticUtility.EventLog.LogError(errorMessage, ex);
                    }
                    Diagnostics.DiagnosticUtility.Runtime.TraceInformationData("SelleZo Sequence Active Directory Synchronization Service.\nSubscriber process ended.\n");
                    stopEvent.WaitOne(sleep);
                }
            }
            catch (Exception ex)
            {
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\nFatal error in Subscribing Active Directory Synchronization Service instance thread. Thread aborted.\n" + ex.Message;
                Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                Diagnostics.DiagnosticUtility.EventLog.LogError(errorMessage, ex);
            }
        }

        /// <summary>
        /// Builds a fresh subscriber from the same configuration and removes this instance. Errors
        /// are logged and not rethrown, so OnStop still goes on to shut the runtime down.
        /// </summary>
        private void Unsubscribe()
        {
            try
            {
                SubscriberThreadConfigurationElement config = BuiltinThreadsConfigurationSection.Config.Subscriber;
                ISubscriber subscriber = (ISubscriber)Activator.CreateInstance(config.Type);
                this.Unsubscribe(subscriber, config.Id, config.RetryAttempts);

            }
            catch (Exception ex)
            {
                string errorMessage = "SelleZo Sequence Active Directory Synchronization Service.\nUnsubscribing Active Directory Synchronization e Service instance.\n" + ex.Message;
                Diagnostics.DiagnosticUtility.Runtime.TraceErrorData(errorMessage);
                Diagnostics.DiagnosticUtility.EventLog.LogError(errorMessage, ex);
            }
        }

        /// <summary>
        /// Clears isActive first, so the synchronization loop stays idle while subscribing. Calls
        /// the subscriber retryAttempts times in total and does not stop after a success; each
        /// successful call sets isActive from beenAdded[0]. An exception is rethrown only from the
        /// last attempt. For example, with 3 attempts where the first throws, the second and third
        /// both still run. A retryAttempts of zero or less makes no call and leaves isActive at 0.
        /// </summary>
        private void Subscribe(ISubscriber subscriber, Guid instanceId, int timeout, int retryAttempts)
        {
            Interlocked.Exchange(ref isActive, 0);
            int p = 0;

            while (p++ < retryAttempts)
            {
                try
                {
                    object[] beenAdded;
                    subscriber.Subscribe(Engine, instanceId, timeout, out beenAdded);
                    // beenAdded[0] has to be a boxed bool; any other value makes the cast throw,
                    // which counts as a failed attempt.
                    Interlocked.Exchange(ref isActive, (bool)beenAdded[0] ? 1 : 0);
                }
                catch
                {
                    if (p == retryAttempts) { throw; }
                }
            }
        }

        /// <summary>
        /// Follows the same attempt pattern as Subscribe: retryAttempts calls, with an exception
        /// rethrown only from the last one. The result array is ignored, and isActive stays 0.
        /// </summary>
        private void Unsubscribe(ISubscriber subscriber, Guid instanceId, int retryAttempts)
        {
            Interlocked.Exchange(ref isActive, 0);
            int p = 0;

            while (p++ < retryAttempts)
            {
                try
                {
                    object[] beenAdded;
                    subscriber.Unsubscribe(Engine, instanceId, out beenAdded);
                }
                catch
                {
                    if (p == retryAttempts) { throw; }
                }
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Sets the name that the Service Control Manager uses for this service.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // ADSynchronizationService
            // 
            this.ServiceName = "Active Directory Synchronization Service";

        }
    }
}
