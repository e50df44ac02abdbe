/*
 * Runs a Windows service that starts a workflow runtime, authenticates the service account, and
 * then launches a set of background worker threads. Each thread creates a worker type named in
 * configuration and calls it on a fixed interval in minutes until the shared bAbort flag is set. A
 * subscriber thread keeps registering this instance and stores the returned instance count, this
 * instance's modulo value and a last-redirect time; most workers pass the count and modulo value
 * on and skip a pass while the count is zero. Instances announce joins and leaves to each other
 * through the engine's notification service, and a notification from another instance makes this
 * one resubscribe. OnStop sets bAbort, unsubscribes, announces the removal and shuts the runtime
 * down.
 */
using System;
using System.Configuration;
using System.ServiceProcess;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.IO;
using System.Text.RegularExpressions;
using SelleZo.Sequence;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Diagnostics;
using SelleZo.Sequence.Security;
using SelleZo.Sequence.Utility;

using Subscription = SelleZo.Sequence.WindowsServices.Subscription;

using BRS = SelleZo.Sequence.WindowsServices.BRS;

namespace SelleZo.Sequence.WindowsServices.BRS
{
    #region BackgroundRuntimeService

    /// <summary>
    /// Hosts every background loop of the service; all loops share the stop flag, the subscription
    /// counters and the engine, and each loop catches and logs its own errors so one failing worker
    /// leaves the others running.
    /// </summary>
    internal class BackgroundRuntimeService : System.ServiceProcess.ServiceBase, IBackgroundRuntimeService
    {
        #region Private properties

        /// <summary>
        /// Reads the engine from the static WorkflowRuntime on every access, so it holds a value
        /// only after OnStart has called runtime.Run; Authenticate and every worker depend on that
        /// order.
        /// </summary>
        private IWorkflowEngine engine
        {
            get
            {
                return WorkflowRuntime.Engine;
            }
        }
        #endregion

        #region Public properties

        /// <summary>
        /// Instance count from the latest successful subscription. It is zero while a subscription
        /// is being renewed, after every retry has failed, and after unsubscribing; the workers
        /// that read it skip their pass while it is zero.
        /// </summary>
        public int NumberOfServices
        {
            get
            {
                return numOfServices;
            }
        }

        /// <summary>
        /// This instance's modulo value from the latest subscription. It is passed together with
        /// NumberOfServices so a worker can take its share of the work, and it is reset to zero at
        /// the start of each subscription attempt.
        /// </summary>
        public int ModValue
        {
            get
            {
                return modValue;
            }
        }

        /// <summary>
        /// Returns whichever instance was constructed last, as the constructor sets it; null until
        /// an instance exists.
        /// </summary>
        public static IBackgroundRuntimeService Current
        {
            get
            {
                return instance;
            }
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Set in the constructor and read only through Current.
        /// </summary>
        private static IBackgroundRuntimeService instance;
        /// <summary>
        /// Created in OnStart and shut down in OnStop; static, so a second instance would replace
        /// the first one's runtime.
        /// </summary>
        private static WorkflowRuntime runtime;

        /// <summary>
        /// One field per built-in loop, assigned in OnStart. Nothing in this class joins or aborts
        /// these threads; each leaves its loop by itself once it sees bAbort after its current pass
        /// or sleep.
        /// </summary>
        private Thread threadRedirect;
        private Thread threadEmail;
        private Thread threadDBListener;
        private Thread threadFileListener;
        private Thread threadStatistics;
        private Thread threadSubscriber;
        private Thread threadTemporaryAttachmentsCleaner;
        private Thread threadClosedInstancesSeparator;
        private Thread threadClosedRecipientBreadCrumbsCleaner;
        private Thread threadReminderMessageCreator;
        private Thread threadStuckSubWorkflowActivityExecutor;

        /// <summary>
        /// Filled by StartCustomThreads with one slot per configured custom assembly element, in
        /// collection order; a slot stays null when creating or starting that element's thread
        /// threw.
        /// </summary>
        private BRS.Customization.CustomAssemblyThread[] customAssemblyThreads = null;

        /// <summary>
        /// Stop flag shared by every loop and passed by ref into each worker call, so a long pass
        /// can watch it or set it. OnStart clears it and OnStop sets it; it is a plain field
        /// without volatile or a lock.
        /// </summary>
        private bool bAbort = false;
        /// <summary>
        /// Starts at 1, so before the first subscription returns, the workers treat this instance
        /// as the only one. Subscribe and Unsubscribe overwrite it with Interlocked.Exchange.
        /// </summary>
        private int numOfServices = 1;
        /// <summary>
        /// Pairs with the starting count of 1: modulo value 0 of 1 instance covers all work until a
        /// subscription returns real values.
        /// </summary>
        private int modValue = 0;
        /// <summary>
        /// Kept as ticks in a long so Interlocked.Exchange can write it in one step. It is replaced
        /// from each subscribe and unsubscribe result, sent in every subscription notification, and
        /// used to rewind the advanced redirector.
        /// </summary>
        private long minLastRedirectAt = new DateTime(1970, 1, 1).Ticks;

        /// <summary>
        /// Set by the redirector thread only when the configured redirector also implements
        /// IRedirectorAdvanced; otherwise it stays null, and OnNotificationReceive checks for null
        /// before using it.
        /// </summary>
        private BRS.BuiltinTherads.IRedirectorAdvanced advancedRedirector = null;

        #endregion Private fields
        #region C'tor
        /// <summary>
        /// InitializeComponent sets the service name; the instance then becomes the value returned
        /// by Current.
        /// </summary>
        public BackgroundRuntimeService()
        {
            InitializeComponent();
            instance = this;
        }
        #endregion

        #region BackgroundRuntimeService Service commands implementation

        /// <summary>
        /// The order matters: the runtime must exist before Authenticate and the workers call the
        /// engine property, and the subscriber starts first so the instance count is known before
        /// the work-sharing threads begin their passes.
        /// </summary>
        protected override void OnStart(string[] args)
        {
            // Makes the service's Windows account the principal of the OnStart thread and traces
            // that account's name; threads started afterwards are created from this thread.
            Thread.CurrentPrincipal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            DiagnosticUtility.Runtime.TraceInformationData(WindowsIdentity.GetCurrent().Name);
            // Runs the runtime with the WorkflowEngine type; from here on the engine property
            // returns a usable engine.
            runtime = new WorkflowRuntime();
            runtime.Run(typeof(WorkflowEngine));
            // A failed authentication is only logged, and startup continues with the threads
            // below.
            Authenticate();

            // Cleared before any thread starts so that a start after an earlier stop does not end
            // every loop at once.
            bAbort = false;

            // The subscriber does not wait for the configured Delay, so it is the first loop to
            // contact the subscription store.
            threadSubscriber = new Thread(new ThreadStart(Subscribe));
            threadSubscriber.Start();
            // The one-second pause gives the subscriber thread a head start on its first
            // subscription before this instance announces itself; nothing waits for that
            // subscription to finish.
            Thread.Sleep(1000);

            // Registers this instance for subscription notifications and broadcasts that it has
            // been added, so the other instances resubscribe and the work is split again.
            NotifyInstanceAdded();

            // Each worker thread sleeps for the configured Delay itself before its first pass; the
            // 100 ms pauses only spread out the thread starts.
            threadRedirect = new Thread(new ThreadStart(RedirectWorkflows));
            threadRedirect.Start();
            Thread.Sleep(100);

            threadEmail = new Thread(new ThreadStart(SendEmails));
            threadEmail.Start();
            Thread.Sleep(100);

            threadDBListener = new Thread(new ThreadStart(Listen));
            threadDBListener.Start();
            Thread.Sleep(100);

            threadFileListener = new Thread(new ThreadStart(FileListener));
            threadFileListener.Start();
            Thread.Sleep(100);

            threadStatistics = new Thread(new ThreadStart(CalculateStatistics));
            threadStatistics.Start();
            Thread.Sleep(100);

            threadTemporaryAttachmentsCleaner = new Thread(new ThreadStart(RemoveExpiredTemporaryAttachments));
            threadTemporaryAttachmentsCleaner.Start();
            Thread.Sleep(100);

            threadClosedRecipientBreadCrumbsCleaner = new Thread(new ThreadStart(RemoveClosedRecipientBreadCrumbs));
            threadClosedRecipientBreadCrumbsCleaner.Start();
            Thread.Sleep(100);

            threadReminderMessageCreator = new Thread(new ThreadStart(CreateReminderMessages));
            threadReminderMessageCreator.Start();
            Thread.Sleep(100);
            
            threadStuckSubWorkflowActivityExecutor = new Thread(new ThreadStart(RunStuckSubWorkflowActivityExecutor));
            threadStuckSubWorkflowActivityExecutor.Start();
            Thread.Sleep(100);

            // The separator thread starts only when a worker type is configured for it; every
            // other built-in thread always starts.
            if (BRS.Configuration.BuiltinThreadsConfigurationSection.Config.ClosedInstancesSeparator.Type != null)
            {
                threadClosedInstancesSeparator = new Thread(new ThreadStart(SeparateClosedInstances));
                threadClosedInstancesSeparator.Start();
                Thread.Sleep(100);
            }

            // This runs on its own thread, so a configured Delay does not block OnStart while it
            // waits before the custom threads start.
            new Thread(new ThreadStart(StartCustomThreads)).Start();
        }

        /// <summary>
        /// Sets the flag first so loops stop after their current pass, then unsubscribes (which
        /// zeroes the count so workers skip passes), tells other instances so they resubscribe, and
        /// only then shuts the runtime down. It returns without waiting for the threads, and a
        /// thread inside Thread.Sleep wakes only when its interval ends.
        /// </summary>
        protected override void OnStop()
        {
            bAbort = true;
            Unsubscribe();
            DiagnosticUtility.Runtime.TraceInformationData("Background Runtime Service was unsubscribed.");
            NotifyInstanceRemoved();
            DiagnosticUtility.Runtime.TraceInformationData("Background Runtime Service notified instance was removed.");
            runtime.Shutdown();
            DiagnosticUtility.Runtime.TraceInformationData("Background Runtime Service shut down the runtime.");
        }

        /// <summary>
        /// Asks the engine's authentication service for a user and impersonates that user through
        /// SecurityManager. Every failure, including a null user, is traced and written to the
        /// event log without stopping OnStart.
        /// </summary>
        private void Authenticate()
        {
            IAuthenticationService authService = engine.GetService<IAuthenticationService>();
            // When no authentication service is registered, no authentication happens and nothing
            // is logged.
            if (authService != null)
            {
                try
                {
                    AuthenticatedUser authenticatedUser = authService.Authenticate();
                    if (authenticatedUser != null)
                    {
                        SecurityManager.Impersonate(authenticatedUser);
                    }
                    else
                    {
                        // A null user is turned into an exception so that the same catch block
                        // logs it.
                        throw ThrowUtil.AuthenticatedUserExpected();
                    }
                }
                catch (Exception exc)
                {
                    // The exception is only logged, not rethrown, so the service keeps running
                    // unauthenticated.
                    String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Failed to authenticate the user of SEQUENCE Background Runtime Service.\n" +
                                        exc.Message;

                    DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                    DiagnosticUtility.EventLog.LogError(strMessage, exc);
                }
            }
        }

        /// <summary>
        /// Waits the configured Delay, then creates and starts one custom thread per configured
        /// custom assembly element. It runs on its own thread so the wait does not hold up OnStart.
        /// </summary>
        private void StartCustomThreads()
        {
            // Delay is in minutes: a Delay of 2 means a two-minute sleep; zero or a negative value
            // skips the wait.
            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            // A stop during the delay leaves the custom threads unstarted.
            if (bAbort)
            {
                return;
            }

            try
            {
                #region Load custom assemblies

                // With no collection configured, no custom threads start and the array stays null.
                SelleZo.Sequence.WindowsServices.BRS.Configuration.CustomAssemblyConfigurationElementCollection customAssemblyElements = SelleZo.Sequence.WindowsServices.BRS.Configuration.CustomizationConfigurationSection.Config.ElementCollection;
                if (customAssemblyElements != null)
                {
                    // The array is sized to the element count before any thread starts, so its
                    // length always equals the number of configured elements.
                    customAssemblyThreads = new SelleZo.Sequence.WindowsServices.BRS.Customization.CustomAssemblyThread[customAssemblyElements.Count];

                    int index = 0;
                    foreach (SelleZo.Sequence.WindowsServices.BRS.Configuration.CustomAssemblyConfigurationElement customAssemblyElement in customAssemblyElements)
                    {
                        try
                        {
                            // Each element has its own try block, so one element that fails to
                            // build or start is logged and the remaining elements still start. The
                            // index advances either way, which keeps slots aligned with collection
                            // order.
                            customAssemblyThreads[index] = new SelleZo.Sequence.WindowsServices.BRS.Customization.CustomAssemblyThread(customAssemblyElement);
                            customAssemblyThreads[index].Start();
                            Thread.Sleep(100);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                  "Creating custom threads.\n" +
                                                  exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        index++;

                    }
                }

                #endregion
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Loading custom assemblies from the configuration file.\n" +
                                      exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Loops over redirect passes: it creates the configured redirector with the engine and the
        /// subscriber Id, attaches configured event handlers once, and then runs a pass every
        /// Interval minutes until bAbort is set.
        /// </summary>
        private void RedirectWorkflows()
        {
            BRS.Configuration.RedirectorThreadConfigurationElement element = null;
            Subscription.Configuration.SubscriberThreadConfigurationElement subscriberElement = null;
            BRS.BuiltinTherads.IRedirector redirector = null;

            // Like the other workers, the first pass waits for the configured Delay in minutes.
            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Redirector;
                // A missing redirector element counts as enabled; an element with Enabled false
                // ends the thread at once, before any event handler is attached.
                if (element?.Enabled ?? true)
                {
                subscriberElement = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Subscriber;

                // Interval is in minutes: 5 gives a five-minute pause between passes. An Interval
                // of zero or less makes the loop condition false from the start, although the
                // event handlers below are still attached.
                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // The redirector type must have a constructor taking the engine and a Guid; the
                // as-cast yields null for a type that does not implement IRedirector.
                redirector = Activator.CreateInstance(element.Type, new object[] { engine, subscriberElement.Id }) as BRS.BuiltinTherads.IRedirector;

                // Keeps a second reference to advanced redirectors so the notification handler can
                // stop, rewind and resume them.
                if (redirector is BRS.BuiltinTherads.IRedirectorAdvanced)
                {
                    advancedRedirector = redirector as BRS.BuiltinTherads.IRedirectorAdvanced;
                }

                // Event handlers are attached once per thread start, before the first pass.
                LoadEventAssemblies();

                while (!bAbort && span.TotalMinutes > 0)
                {
                    // Redirectors that also implement IRedirectorInternal are asked on every pass
                    // whether a redirect job is enabled.
                    BRS.BuiltinTherads.IRedirectorInternal redirectorInternal = redirector as BRS.BuiltinTherads.IRedirectorInternal;
                    if (redirectorInternal != null)
                    {
                        // The result is ORed into bAbort, the flag every loop in this class reads,
                        // so once it returns true the flag stays set and this loop ends after
                        // logging the reason.
                        bAbort |= redirectorInternal.CheckIfRedirectJobIsEnabled(engine);

                        if (bAbort)
                        {
                            DiagnosticUtility.Runtime.TraceErrorData("SEQUENCE Background Runtime Service.\n" +
                                                                    "Redirector process has stopped because there is at least one Redirect job defined in JES.\n");
                        }
                    }

                    // Passes run only while the subscription reports at least one instance.
                    if (!bAbort && numOfServices > 0)
                    {
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                                "Redirector process started.\n");
                        try
                        {
                            // The pass receives the instance count and modulo value to pick its
                            // share, the page size from configuration, and bAbort by reference so
                            // it can stop mid-pass.
                            redirector.RedirectWorkflows(engine, numOfServices, modValue, element.PageSize, ref bAbort);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Redirecting workflows.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                                "Redirector process ended.\n");
                    }
                    // The pause is skipped once the flag is set, so the thread ends right after
                    // its last pass.
                    if (!bAbort)
                    {
                        Thread.Sleep(span);
                    }
                }
            }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Redirector thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Reads sender addresses, message types and SMTP settings from configuration once, builds
        /// a single MessageSendingConfiguration, and then lets the configured sender send e-mails
        /// every Interval minutes while the instance count is above zero.
        /// </summary>
        private void SendEmails()
        {
            // These locals only carry the element's values into the MessageSendingConfiguration
            // constructor; the port default of 25 is overwritten from the element.
            string smtpServer = null;
            int smtpPort = 25;
            string siteUrl = null;
            string folder = null;
            string xsltFolder = null;
            string logosFolder = null;
            bool isLogoShown = true;
            bool isHtmlBody = true;
            int sizeLimit = 0;
            bool enableSsl = false;
            bool useDefaultCredentials = false;
            string username = null;
            string password = null;
            int retryAttempts = 0;

            SelleZo.Sequence.WindowsServices.BRS.Configuration.EmailSenderThreadConfigurationElement element = null;
            SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IEmailSender sender = null;
            // Filled once by LoadEmailSenderInfo before the loop, so configuration changes are not
            // picked up until the thread starts again.
            WindowsServices.BRS.Messaging.EmailSenderInfo emailSenderInfo = new WindowsServices.BRS.Messaging.EmailSenderInfo();

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                // Runs inside the try, so a configuration error here ends the thread through the
                // fatal catch.
                LoadEmailSenderInfo(emailSenderInfo);

                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.EmailSender;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // The as-cast yields null when the configured type does not implement
                // IEmailSender.
                sender = Activator.CreateInstance(element.Type) as SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IEmailSender;

                retryAttempts = element.SendRetries;
                siteUrl = element.SiteUrl;
                folder = element.OutlookWebService;
                smtpServer = element.SmtpServer;
                smtpPort = element.SmtpPort;
                xsltFolder = element.MessageXsltFolder;
                logosFolder = element.MessageLogosFolder;
                isLogoShown = element.SendLogos;
                isHtmlBody = element.IsHtmlBody;
                sizeLimit = element.AttachmentLimitationSize;
                enableSsl = element.EnableSsl;
                useDefaultCredentials = element.UseDefaultCredentials;
                username = element.Username;
                password = element.Password;

                // The second-to-last argument is true only when SmtpServer is set and not blank:
                // an empty or whitespace-only value passes false.
                BRS.Messaging.MessageSendingConfiguration config = new WindowsServices.BRS.Messaging.MessageSendingConfiguration(retryAttempts, siteUrl, folder, xsltFolder, logosFolder, isLogoShown, smtpServer, smtpPort, isHtmlBody, sizeLimit, enableSsl, useDefaultCredentials, username, password, !String.IsNullOrWhiteSpace(smtpServer), element.PageSize);

                while (!bAbort && span.TotalMinutes > 0)
                {
                    if (numOfServices > 0)
                    {
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                "Started sending e-mails.\n");
                        try
                        {
                            // Sender, recipient data and SMTP settings all come from the objects
                            // built above; bAbort is passed by reference.
                            sender.SendEmails(engine, numOfServices, modValue, emailSenderInfo, config, ref bAbort);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Sending e-mails.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                "Ended sending e-mails.\n");
                    }

                    // This pause runs even when the flag was set during the pass, so the thread
                    // ends only after one more interval.
                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                            "Fatal error in E-mails thread. Thread aborted.\n" +
                                        exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Same pattern as the other workers for the configured late-status modifier: wait Delay
        /// minutes, create the type, then run a pass every Interval minutes while the instance
        /// count is above zero, logging per-pass errors and ending on a configuration error.
        /// </summary>
        protected void UpdateWorkflowLateStatus()
        {
            SelleZo.Sequence.WindowsServices.BRS.Configuration.WorkflowLateStatusModifierConfigurationElement element = null;
            SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IWorkflowLateStatusModifier lateStatusModifier = null;

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.WorkflowLateStatusModifier;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // The as-cast yields null when the configured type does not implement
                // IWorkflowLateStatusModifier.
                lateStatusModifier = Activator.CreateInstance(element.Type) as SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IWorkflowLateStatusModifier;

                while (!bAbort && span.TotalMinutes > 0)
                {
                    if (numOfServices > 0)
                    {
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                        "Update workflow late status process started.\n");
                        try
                        {
                            lateStatusModifier.UpdateWorkflowLateStatus(engine, numOfServices, modValue, ref bAbort);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Updating workflow late status.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                        "Update workflow late status process ended.\n");
                    }
                    // The pause follows every loop turn, including those skipped because the count
                    // was zero.
                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Updating workflow late status thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Runs the configured database listener every Interval minutes while the instance count is
        /// above zero, after the initial Delay; a failing pass is logged and retried on the next
        /// turn.
        /// </summary>
        protected void Listen()
        {
            SelleZo.Sequence.WindowsServices.BRS.Configuration.DBListenerThreadConfigurationElement element = null;
            SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IDatabaseListener listener = null;

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.DBListener;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // The as-cast yields null when the configured type does not implement
                // IDatabaseListener.
                listener = Activator.CreateInstance(element.Type) as SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IDatabaseListener;

                while (!bAbort && span.TotalMinutes > 0)
                {
                    if (numOfServices > 0)
                    {
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                        "Database listener process started.\n");
                        try
                        {
                            // Each pass receives the count and modulo value so the listener work
                            // is split between instances.
                            listener.Listen(engine, numOfServices, modValue, ref bAbort);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Synchronizing database listeners.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                        "Database listener process ended.\n");
                    }
                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Synchronizing database listeners thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Runs the configured file listener in the same cycle as the database listener: initial
        /// Delay, a pass every Interval minutes while the count is above zero, per-pass errors
        /// logged.
        /// </summary>
        private void FileListener()
        {
            BRS.Configuration.FileListenerThreadConfigurationElement element = null;
            BRS.BuiltinTherads.IFileListener listener = null;

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.FileListener;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // The as-cast yields null when the configured type does not implement
                // IFileListener.
                listener = Activator.CreateInstance(element.Type) as SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IFileListener;

                while (!bAbort && span.TotalMinutes > 0)
                {
                    if (numOfServices > 0)
                    {
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                        "File listener process started.\n");
                        try
                        {
                            listener.Listen(engine, numOfServices, modValue, ref bAbort);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Synchronizing file listeners.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                        "File listener process ended.\n");
                    }
                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Synchronizing file listeners thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Runs the configured statistics calculator every Interval minutes after the initial
        /// Delay. Unlike most workers it neither checks the instance count nor receives the count
        /// and modulo value, so every running instance calculates on every pass.
        /// </summary>
        private void CalculateStatistics()
        {
            BRS.Configuration.StatisticsCalculatorThreadConfigurationElement element = null;
            BRS.BuiltinTherads.IStatisticsCalculator calculator = null;

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.StatisticsCalculator;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                calculator = Activator.CreateInstance(element.Type) as SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IStatisticsCalculator;

                while (!bAbort && span.TotalMinutes > 0)
                {
                    DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                    "Statistics calculation process started.\n");
                    try
                    {
                        // Only the engine and the stop flag are passed, so the calculator cannot
                        // split its work between instances.
                        calculator.CalculateStatistics(engine, ref bAbort);
                    }
                    catch(Exception exc)
                    {
                        String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                "Calculating statistics.\n" + exc.Message;
                        DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                        DiagnosticUtility.EventLog.LogError(strMessage, exc);
                    }
                    DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                    "Statistics calculation process ended.\n");

                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Calculating statistics thread. Thread aborted\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }


        /// <summary>
        /// Renews this instance's subscription in a loop for as long as the service runs, pausing
        /// half the configured Timeout between renewals. It has no Delay wait and starts first, so
        /// the count is set before the work-sharing threads run.
        /// </summary>
        private void Subscribe()
        {
            Subscription.Configuration.SubscriberThreadConfigurationElement element = null;
            Subscription.BuiltinTherads.ISubscriber subscriber = null;

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Subscriber;

                // Timeout is in minutes, and the integer division rounds down: a Timeout of 10
                // renews every 5 minutes, while a Timeout of 1 gives a zero pause, so renewals
                // follow each other without waiting.
                TimeSpan span = new TimeSpan(0, element.Timeout / 2, 0);

                // A direct cast, so a configured type that does not implement ISubscriber throws
                // here, the fatal catch logs it and the thread ends.
                subscriber = (Subscription.BuiltinTherads.ISubscriber)Activator.CreateInstance(element.Type);
                
                // Unlike the other loops, this one checks only bAbort, so a zero pause does not
                // stop it.
                while (!bAbort)
                {
                    DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                                   "Subscriber process started.\n");
                    try
                    {
                        // Passing false lets a shrinking instance count broadcast a removal to the
                        // other instances.
                        Subscribe(subscriber, element.Id, element.Timeout, element.RetryAttempts, false);
                    }
                    catch (Exception exc)
                    {
                        String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                              "Subscribing Background Runtime Service instance.\n" + exc.Message;
                        DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                        DiagnosticUtility.EventLog.LogError(strMessage, exc);
                    }
                    DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                                   "Subscriber process ended.\n");

                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Subscribing Background Runtime Service instance thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Deletes expired temporary attachments through the configured cleaner every Interval
        /// minutes. It has no initial Delay and no instance-count check, so every instance runs it
        /// from startup on.
        /// </summary>
        private void RemoveExpiredTemporaryAttachments()
        {
            BRS.Configuration.ExpiredTemporaryAttachmentsCleanerConfigurationElement element = null;
            BRS.BuiltinTherads.IExpiredTemporaryAttachmentsCleaner cleaner = null;

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.ExpiredTemporaryAttachmentsCleaner;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // ExpirationPeriod is read from configuration as a TimeSpan and passed unchanged
                // to every pass.
                TimeSpan expirationPeriod = element.ExpirationPeriod;

                // A direct cast, so a wrong configured type ends the thread through the fatal
                // catch.
                cleaner = (BRS.BuiltinTherads.IExpiredTemporaryAttachmentsCleaner)Activator.CreateInstance(element.Type);

                while (!bAbort && span.TotalMinutes > 0)
                {
                    DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                                   "Expired temporary attachments cleaner process started.\n");
                    try
                    {
                        cleaner.DeleteExpiredTemporaryAttachments(engine, expirationPeriod, ref bAbort);
                    }
                    catch (Exception exc)
                    {
                        String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                              "Removing expired temporary attachments.\n" + exc.Message;
                        DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                        DiagnosticUtility.EventLog.LogError(strMessage, exc);
                    }

                    DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                                                   "Expired temporary attachments cleaner process ended.\n");

                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in expired temporary attachments cleaner thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Runs the configured closed-instances separator every Interval minutes, but only inside
        /// an optional daily window set by StartAt and StopAt; outside that window the thread
        /// sleeps until the next StartAt.
        /// </summary>
        private void SeparateClosedInstances()
        {
            BRS.Configuration.ClosedInstancesSeparatorThreadConfigurationElement element = null;
            BRS.BuiltinTherads.IClosedInstancesSeparator separator = null;
            // Both bounds start equal, so when the window is missing or invalid the thread is
            // never idle and runs at every interval.
            TimeSpan startAtTimeSpan = TimeSpan.MinValue;
            TimeSpan stopAtTimeSpan = TimeSpan.MinValue;
            // Accepts only two-digit 24-hour times from 00:00 to 23:59; values such as 7:30 or
            // 24:00 do not match.
            Regex format = new Regex("^([0-1][0-9]|[2][0-3]):([0-5][0-9])$");
            bool isFormatValid = true;

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.ClosedInstancesSeparator;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                string startAt = element.StartAt;

                string stopAt = element.StopAt;

                // A direct cast, so a wrong configured type ends the thread through the fatal
                // catch.
                separator = (BRS.BuiltinTherads.IClosedInstancesSeparator)Activator.CreateInstance(element.Type);

                // Both values must be non-empty; when only one is set, neither is used and the
                // separator runs all day.
                if (startAt.Length > 0 && stopAt.Length > 0)
                {
                    // StopAt is checked first; StartAt is checked only when StopAt is valid, so at
                    // most one format error is logged.
                    if (!format.IsMatch(stopAt))
                    {
                        string strMessage = "SEQUENCE Background Runtime Service.\n" +
                                              "Invalid format of stopAt value.\n" +
                                              "The values of stopAt and startAt attributes will be ignored.\n";
                        DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                        isFormatValid = false;
                    }
                    if (isFormatValid && !format.IsMatch(startAt))
                    {
                        string strMessage = "SEQUENCE Background Runtime Service.\n" +
                                              "Invalid format of startAt value.\n" +
                                              "The values of stopAt and startAt attributes will be ignored.\n";
                        DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                        isFormatValid = false;
                    }
                    // otherwise both values are ignored
                    if (isFormatValid)
                    {
                        // TimeSpan.Parse reads the validated HH:mm text as hours and minutes, for
                        // example 22:00 as 22 hours.
                        stopAtTimeSpan = TimeSpan.Parse(stopAt);
                        startAtTimeSpan = TimeSpan.Parse(startAt);
                    }
                }

                while (!bAbort && span.TotalMinutes > 0)
                {
                    DateTime now = DateTime.Now;
                    // The current time of day to whole seconds, compared below against the two
                    // bounds.
                    TimeSpan timeSpan = new TimeSpan(now.Hour, now.Minute, now.Second);
                    bool isIdleTime = false;
                    // Equal bounds, including the unset case, mean no idle period at all.
                    if (startAtTimeSpan != stopAtTimeSpan)
                    {
                        // Same-day window: with StartAt 01:00 and StopAt 05:00 the thread is idle
                        // from 05:00 through the end of the day and from midnight up to 01:00,
                        // both ends inclusive, so it works between 01:00 and 05:00.
                        if (startAtTimeSpan < stopAtTimeSpan)
                        {
                            TimeSpan end = new TimeSpan(0, 23, 59, 59, 999);
                            TimeSpan begin = new TimeSpan(0, 0, 0);
                            if ((timeSpan >= stopAtTimeSpan && timeSpan <= end) || (timeSpan >= begin && timeSpan <= startAtTimeSpan))
                            {
                                isIdleTime = true;
                            }

                        }
                        else
                        {
                            // Window across midnight: with StartAt 22:00 and StopAt 06:00 the
                            // thread is idle from 06:00 to 22:00 inclusive and works overnight.
                            if (timeSpan >= stopAtTimeSpan && timeSpan <= startAtTimeSpan)
                            {
                                isIdleTime = true;
                            }
                        }
                    }
                    DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                             "IsIdleTime = " + isIdleTime.ToString() + ".");
                    if (isIdleTime)
                    {
                        // Sleeps until the next StartAt plus one second, which moves past the
                        // inclusive boundary. StartAt 01:00 at 06:00 gives 25:00 minus 06:00 plus
                        // 1 s, that is 19 h 0 min 1 s; at 00:30 the else branch gives 30 min 1 s.
                        // bAbort is not checked during this sleep.
                        if (startAtTimeSpan < timeSpan)
                        {
                            Thread.Sleep(startAtTimeSpan.Add(new TimeSpan(24, 0, 0)) - timeSpan + new TimeSpan(0, 0, 1));
                        }
                        else
                        {
                            Thread.Sleep(startAtTimeSpan - timeSpan + new TimeSpan(0, 0, 1));
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                             "Idle time.");
                    }
                    else
                    {
                        // Passes run only while the subscription reports at least one instance;
                        // the interval pause follows either way.
                        if (NumberOfServices > 0)
                        {
                            try
                            {
                                // An exception here is logged and the pass is retried next cycle.
                                separator.SeparateClosedInstances(engine, NumberOfServices, ModValue, element.PageSize, ref bAbort);
                            }
                            catch (Exception exc)
                            {
                                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                        "Separating closed instances.\n" + exc.Message;
                                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                                DiagnosticUtility.EventLog.LogError(strMessage, exc);
                            }
                        }
                        Thread.Sleep(span);
                    }
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in closed instances separator thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Each pass covers closings from the previous pass time up to now. The very first pass
        /// starts from the fixed date on the line below, so it covers everything closed since then.
        /// Because a failed call keeps the lower bound, the range is retried on the next pass.
        /// </summary>
        public void RemoveClosedRecipientBreadCrumbs()
        {
            DateTime lastClosedAt = new DateTime(2013, 2, 1);

            BRS.Configuration.ClosedRecipientBreadCrumbsCleanerConfigurationElement element = null;
            BRS.BuiltinTherads.IClosedRecipientBreadCrumbsCleaner cleaner = null;

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                // Interval is in minutes; zero or less skips the loop.
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.ClosedRecipientBreadCrumbsCleaner;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // A direct cast, so a wrong configured type ends the thread through the fatal
                // catch.
                cleaner = (BRS.BuiltinTherads.IClosedRecipientBreadCrumbsCleaner)Activator.CreateInstance(element.Type);

                while (!bAbort && span.TotalMinutes > 0)
                {
                    // The upper bound is taken before the call, so whatever closes during the pass
                    // falls into the next pass's range.
                    DateTime now = DateTime.Now;
                    // While the count is zero the lower bound stays put, so the next pass that
                    // runs covers the whole gap.
                    if (NumberOfServices > 0)
                    {
                        try
                        {
                            // An exception here is logged and the pass is retried next cycle.
                            cleaner.DeleteClosedRecipientBreadCrumbs(engine, NumberOfServices, ModValue, lastClosedAt, now, ref bAbort);
                            // Only a pass that completes without an exception moves the lower
                            // bound forward.
                            lastClosedAt = now;
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Removing closed recipient breadcrumbs.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                    }
                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in closed recipient breadcrumbs cleaner thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Creates reminder messages through the type configured under the ReminderEmailSender
        /// element, every Interval minutes after the initial Delay, while the instance count is
        /// above zero.
        /// </summary>
        private void CreateReminderMessages()
        {
            SelleZo.Sequence.WindowsServices.BRS.Configuration.ReminderMessageCreatorThreadConfigurationElement element = null;
            BRS.BuiltinTherads.IReminderMessageCreator creator = null;

            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.ReminderEmailSender;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // The as-cast yields null when the configured type does not implement
                // IReminderMessageCreator.
                creator = Activator.CreateInstance(element.Type) as SelleZo.Sequence.WindowsServices.BRS.BuiltinTherads.IReminderMessageCreator;

                while (!bAbort && span.TotalMinutes > 0)
                {
                    if (numOfServices > 0)
                    {
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                "Started creating reminder messages.\n");
                        try
                        {
                            // The count and modulo value split reminder creation between
                            // instances; bAbort lets the creator stop mid-pass.
                            creator.CreateReminderMessages(engine, numOfServices, modValue, ref bAbort);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Creating reminder messages.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                "Ended creating reminder messages.\n");
                    }

                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Reminder Message Creator thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Runs the configured stuck sub-workflow activity executor every Interval minutes after
        /// the initial Delay, while the instance count is above zero, passing the configured page
        /// size.
        /// </summary>
        private void RunStuckSubWorkflowActivityExecutor()
        {
            if (SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay > 0)
            {
                Thread.Sleep(new TimeSpan(0, SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Delay, 0));
            }

            try
            {
                BRS.Configuration.StuckSubWorkflowActivityExecutorConfigurationElement element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.StuckSubWorkflowActivityExecutor;

                TimeSpan span = new TimeSpan(0, element.Interval, 0);

                // A direct cast, so a wrong configured type ends the thread through the fatal
                // catch.
                BuiltinTherads.IStuckSubWorkflowActivityExecutor stuckSubWorkflowActivityExecutor = (BuiltinTherads.IStuckSubWorkflowActivityExecutor)Activator.CreateInstance(element.Type);

                while (!bAbort && span.TotalMinutes > 0)
                {
                    if (numOfServices > 0)
                    {
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                "Running Stuck Sub-Workflow Activity Executor.\n");
                        try
                        {
                            // Each pass receives the count, modulo value and page size, and bAbort
                            // by reference.
                            stuckSubWorkflowActivityExecutor.Execute(engine, numOfServices, modValue, element.PageSize, ref bAbort);
                        }
                        catch (Exception exc)
                        {
                            String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                    "Stuck Sub-Workflow Activity Executor.\n" + exc.Message;
                            DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                            DiagnosticUtility.EventLog.LogError(strMessage, exc);
                        }
                        DiagnosticUtility.Runtime.TraceInformationData("SEQUENCE Background Runtime Service.\n" +
                                "Ended Stuck Sub-Workflow Activity Executor.\n");
                    }

                    Thread.Sleep(span);
                }
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Fatal error in Running Stuck Sub-Workflow Activity Executor thread. Thread aborted.\n" +
                                       exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Attaches handlers from the event configuration section to the workflow execution
        /// service's events. It is called once by the redirector thread before its first pass; any
        /// error is logged and redirection still goes ahead.
        /// </summary>
        private void LoadEventAssemblies()
        {
            try
            {
                // The execution service is fetched before the section is read, so if it cannot be
                // obtained no handlers are attached.
                SelleZo.Sequence.Runtime.IWorkflowExecutionService executionService = engine.GetServiceWithCheck<SelleZo.Sequence.Runtime.IWorkflowExecutionService>();

                #region Load event assemblies

                BRS.Configuration.EventConfigurationElementCollection eventElements = SelleZo.Sequence.WindowsServices.BRS.Configuration.EventConfigurationSection.Config.ElementCollection;
                if (eventElements != null)
                {

                    foreach (SelleZo.Sequence.WindowsServices.BRS.Configuration.EventConfigurationElement eventElement in eventElements)
                    {
                        string zsEventName = eventElement.EventName;
                        BRS.Events.IBeforeRedirectEvent beforeRedirectEvent;
                        BRS.Events.IAfterRedirectEvent afterRedirectEvent;
                        // Event names are matched exactly and case-sensitively; any other name is
                        // skipped without a log entry.
                        switch (zsEventName)
                        {

                            case "OnBeforeRedirect":
                                // The as-cast yields null for a type that lacks the interface,
                                // which leads to the error branch below.
                                beforeRedirectEvent = Activator.CreateInstance(eventElement.Type) as BRS.Events.IBeforeRedirectEvent;
                                if (beforeRedirectEvent != null)
                                {
                                    // Before-redirect handlers are attached to
                                    // WorkflowInstanceExecuting.
                                    executionService.WorkflowInstanceExecuting += new EventHandler<WorkflowInstanceEventArgs>(beforeRedirectEvent.OnBeforeRedirect);
                                }
                                else
                                {
                                    // A type without the expected interface is logged and skipped;
                                    // the remaining elements are still processed.
                                    string zsMessage = String.Concat(eventElement.Type.FullName, " does not implement SelleZo.WindowsServices.BRS.Event.IBeforeRedirectEvent interface.");
                                    DiagnosticUtility.Runtime.TraceErrorData(zsMessage);
                                    DiagnosticUtility.EventLog.LogError(zsMessage);
                                }
                                break;

                            case "OnAfterRedirect":
                                afterRedirectEvent = Activator.CreateInstance(eventElement.Type) as BRS.Events.IAfterRedirectEvent;
                                if (afterRedirectEvent != null)
                                {
                                    // After-redirect handlers are attached to
                                    // WorkflowInstanceIdled.
                                    executionService.WorkflowInstanceIdled += new EventHandler<WorkflowInstanceEventArgs>(afterRedirectEvent.OnAfterRedirect);
                                }
                                else
                                {
                                    string zsMessage = String.Concat(eventElement.Type.FullName, " does not implement SelleZo.WindowsServices.BRS.Event.IAfterRedirectEvent interface.");
                                    DiagnosticUtility.Runtime.TraceErrorData(zsMessage);
                                    DiagnosticUtility.EventLog.LogError(zsMessage);
                                }
                                break;

                            default:

                                break;
                        }
                    }

                }
                #endregion
            }
            catch (Exception exc)
            {
                // Logged with the message-only LogError overload, so the exception object itself
                // is not passed to the event log.
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Loading custom event handlers assemblies infos from the configuration file.\n" +
                                      exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage);
            }
        }

        /// <summary>
        /// Fills emailSenderInfo from configuration: sender addresses keyed by workflow Id and
        /// custom message types keyed by their Id.
        /// </summary>
        private void LoadEmailSenderInfo(WindowsServices.BRS.Messaging.EmailSenderInfo emailSenderInfo)
        {
            BRS.Configuration.WorkflowEmailSenderConfigurationElementCollection senders = SelleZo.Sequence.WindowsServices.BRS.Configuration.EmailSenderConfigurationSection.Config.WorkflowEmailSenders;
            BRS.Configuration.DefaultEmailSenderConfigurationElement defaultSender = SelleZo.Sequence.WindowsServices.BRS.Configuration.EmailSenderConfigurationSection.Config.DefaultEmailSender;
            BRS.Configuration.MessageTypesConfigurationElementCollection messageTypes = SelleZo.Sequence.WindowsServices.BRS.Configuration.MessagingConfigurationSection.Config.MessageTypes;

            // The default sender is stored first, so a per-workflow entry with the same
            // WorklflowId overwrites it; among duplicate entries the last one wins, because the
            // indexer assigns rather than adds.
            emailSenderInfo.PredefinedSenderEmails[defaultSender.WorklflowId] = defaultSender.Email;
            if (senders != null)
            {
                foreach (BRS.Configuration.WorkflowEmailConfigurationElement sender in senders)
                {
                    emailSenderInfo.PredefinedSenderEmails[sender.WorklflowId] = sender.Email;
                }
            }
            if (messageTypes != null)
            {
                foreach (BRS.Configuration.MessageTypeConfigurationElement messageType in messageTypes)
                {
                    // Each message type is stored under its Id with its sender mode; a duplicate
                    // Id overwrites the earlier entry.
                    emailSenderInfo.MessageTypes[messageType.Id] = new WindowsServices.BRS.Messaging.CustomMessageType() { Id = messageType.Id, SenderMode = messageType.SenderMode };
                }
            }
        }

        /// <summary>
        /// Announces this instance as added, tagged with its own subscriber Id and the current
        /// last-redirect time, and starts listening for notifications from other instances.
        /// </summary>
        private void NotifyInstanceAdded()
        {
            INotificationService service = engine.GetService<INotificationService>();
            Subscription.Notifications.ServiceInstanceSubscriptionNotificationMessage message =
                new Subscription.Notifications.ServiceInstanceSubscriptionNotificationMessage(
                    SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Subscriber.Id, Subscription.Notifications.SubscriptionAction.Added, minLastRedirectAt);
            if (service != null)
            {
                // The handler is attached before the message goes out; when the engine has no
                // notification service, neither happens.
                service.Receive += new EventHandler<NotificationEventArgs>(OnNotificationReceive);
                // This call runs only when the service lookup returned a service.
                service.Notify(message);
            }
        }

        /// <summary>
        /// Announces this instance's own subscriber Id as removed; used by OnStop.
        /// </summary>
        private void NotifyInstanceRemoved()
        {
            Subscription.Configuration.SubscriberThreadConfigurationElement element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Subscriber;
            NotifyInstanceRemoved(element.Id);
        }

        /// <summary>
        /// Sends a Removed notification for the given Id together with the current last-redirect
        /// time. Subscribe passes Guid.Empty, which names no instance, to tell the others that the
        /// count has shrunk.
        /// </summary>
        private void NotifyInstanceRemoved(Guid instanceId)
        {
            INotificationService service = engine.GetService<INotificationService>();
            Subscription.Notifications.ServiceInstanceSubscriptionNotificationMessage message =
                new Subscription.Notifications.ServiceInstanceSubscriptionNotificationMessage(
                   instanceId, Subscription.Notifications.SubscriptionAction.Removed, minLastRedirectAt);
            if (service != null)
            {
                // Every call, including the Guid.Empty one from Subscribe, detaches
                // OnNotificationReceive; a new delegate for the same target and method compares
                // equal, so the earlier subscription is removed.
                service.Receive -= new EventHandler<NotificationEventArgs>(OnNotificationReceive);
                // This call runs only when the service lookup returned a service.
                service.Notify(message);
            }
        }

        /// <summary>
        /// Handles subscription notifications from other instances by resubscribing, which
        /// refreshes this instance's count and modulo value, and after a removal rewinds a running
        /// advanced redirector.
        /// </summary>
        private void OnNotificationReceive(object sender, NotificationEventArgs e)
        {
            // Other message types are ignored.
            if (e.Message is Subscription.Notifications.ServiceInstanceSubscriptionNotificationMessage)
            {
                
                Subscription.Configuration.SubscriberThreadConfigurationElement subscriberElement = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Subscriber;
                Subscription.BuiltinTherads.ISubscriber subscriber = null;
                Subscription.Notifications.ServiceInstanceSubscriptionNotificationMessage message = (Subscription.Notifications.ServiceInstanceSubscriptionNotificationMessage)e.Message;

                // Messages carrying this instance's own Id are skipped; messages with another Id
                // or Guid.Empty trigger a resubscribe.
                if (message.InstanceId != subscriberElement.Id)
                {
                    try
                    {
                        // A fresh subscriber is created for each notification rather than sharing
                        // the subscriber thread's object.
                        subscriber = Activator.CreateInstance(subscriberElement.Type) as Subscription.BuiltinTherads.ISubscriber;
                        // Passing true keeps this resubscribe from broadcasting another removal,
                        // so instances do not answer each other's notifications endlessly.
                        Subscribe(subscriber, subscriberElement.Id,
                                    subscriberElement.Timeout, subscriberElement.RetryAttempts, true);
                        // Only after a removal and only for a redirector that has started: it
                        // stops, its LastRedirectDate is set to the minLastRedirectAt value just
                        // returned by Subscribe, and it resumes from that date.
                        if (advancedRedirector != null && advancedRedirector.Started && message.Action == Subscription.Notifications.SubscriptionAction.Removed)
                        {
                            advancedRedirector.Stop();
                            advancedRedirector.LastRedirectDate = new DateTime(minLastRedirectAt);
                            advancedRedirector.Resume();
                        }
                    }
                    catch (Exception exc)
                    {
                        String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                                "Subscription notification recieved.\n" +
                                               exc.Message;
                        DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                        DiagnosticUtility.EventLog.LogError(strMessage, exc);
                    }
                }
            }
        }

        /// <summary>
        /// Unregisters this instance with a newly created subscriber of the configured type; any
        /// error is logged so OnStop goes on to announce the removal and shut down the runtime.
        /// </summary>
        private void Unsubscribe()
        {
            try
            {
                Subscription.Configuration.SubscriberThreadConfigurationElement element = SelleZo.Sequence.WindowsServices.BRS.Configuration.BuiltinThreadsConfigurationSection.Config.Subscriber;

                Subscription.BuiltinTherads.ISubscriber subscriber = (Subscription.BuiltinTherads.ISubscriber)Activator.CreateInstance(element.Type);
                Unsubscribe(subscriber, element.Id, element.RetryAttempts);
                
            }
            catch (Exception exc)
            {
                String strMessage = "SEQUENCE Background Runtime Service.\n" +
                                        "Unsubscribing Background Runtime Service instance.\n" + exc.Message;
                DiagnosticUtility.Runtime.TraceErrorData(strMessage);
                DiagnosticUtility.EventLog.LogError(strMessage, exc);
            }
        }

        /// <summary>
        /// Registers instanceId through the subscriber, retrying up to retryAttempts times, and
        /// publishes the returned count, modulo value and last-redirect time to the shared fields.
        /// </summary>
        private void Subscribe(Subscription.BuiltinTherads.ISubscriber subscriber, Guid instanceId, int timeout, int retryAttempts, bool isFromNotification)
        {
            int oldNumOfServices = 0;
            // Keeps the previous count so a shrinking result can be detected; on the first call it
            // is the starting value of 1.
            Interlocked.Exchange(ref oldNumOfServices, numOfServices);
            
            // Both values are zeroed before contacting the store, so the workers skip their passes
            // until this call succeeds; if every attempt fails they stay zero.
            Interlocked.Exchange(ref numOfServices, 0);
            Interlocked.Exchange(ref modValue, 0);

            int attempt = 0;
            // With retryAttempts 3, attempts 1, 2 and 3 run, and the third failure is rethrown.
            // With retryAttempts zero or less no attempt runs, nothing is thrown and the count
            // stays zero.
            while (attempt++ < retryAttempts)
            {
                try
                {
                    Object[] ret;
                    subscriber.Subscribe(engine, instanceId, timeout, out ret);
                    // The result array holds the instance count at index 0, the modulo value at
                    // index 1 and a DateTime at index 2.
                    Interlocked.Exchange(ref numOfServices, Convert.ToInt32(ret[0]));
                    Interlocked.Exchange(ref modValue, Convert.ToInt32(ret[1]));
                    Interlocked.Exchange(ref minLastRedirectAt, ((DateTime)ret[2]).Ticks);

                    // Example: the count drops from 3 to 2, so a Guid.Empty removal goes out and
                    // the remaining instances resubscribe; a subscribe started by a notification
                    // never broadcasts.
                    if (oldNumOfServices > numOfServices && !isFromNotification)
                    {
                        NotifyInstanceRemoved(Guid.Empty);
                    }

                    // Success ends the retry loop.
                    attempt = retryAttempts;
                }
                catch
                {
                    // Failed attempts are retried right away, with no pause; only the last failure
                    // is rethrown to the caller.
                    if (attempt == retryAttempts)
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Zeroes the count first so the workers pause, then unregisters instanceId with the same
        /// retry rule as Subscribe. The result array's index 0 holds the new last-redirect time;
        /// the modulo value is left unchanged.
        /// </summary>
        private void Unsubscribe(Subscription.BuiltinTherads.ISubscriber subscriber, Guid instanceId, int retryAttempts)
        {
            Interlocked.Exchange(ref numOfServices, 0);

            int attempt = 0;
            while (attempt++ < retryAttempts)
            {
                try
                {
                    Object[] ret;
                    subscriber.Unsubscribe(engine, instanceId, out ret);
                    // The new last-redirect time is stored before OnStop sends its removal
                    // notification, so that message carries it.
                    Interlocked.Exchange(ref minLastRedirectAt, ((DateTime)ret[0]).Ticks);
                    attempt = retryAttempts;
                }
                catch
                {
                    if (attempt == retryAttempts)
                    {
                        throw;
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Disposes the designer component container, if one exists, before the base service
        /// disposes.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Sets only the service name; there are no other designer components.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // BackgroundRuntimeService
            // 
            this.ServiceName = "Background Runtime Service";

        }
        #endregion
    }
    #endregion

} 
