/*
 * Builds notification services from the notifications configuration section, which is read once
 * when the type loads. Its Enabled flag decides whether created services use SQL Server Service
 * Broker or are disabled stubs. Each Service Broker service gets a queue and service name built
 * from scope, machine name and a GUID, plus timing options parsed in Initialize. OnStarted creates
 * a default instance with ResendNotifications behavior and forwards its Receive events, and Notify
 * sends through it. Stop and Dispose both release that instance.
 */
using SelleZo.Sequence.Configuration;
using SelleZo.Sequence.Runtime;
using System;
using System.Configuration;

namespace SelleZo.Sequence.Notifications.Sql
{
    /// <summary>
    /// ServiceBroker notification service factory.
    /// </summary>
    internal class SqlServiceBrokerNotificationServiceFactory
        : WorkflowEngineService, INotificationServiceFactory, INotificationService, IDisposable
    {
        /// <summary>
        /// Message type and contract share one URI, and both are passed on each creation.
        /// </summary>
        private const string defaultContract = "http://sellezo.com/sequence/Notifications/EngineEventNotification";
        private const string defaultMessageType = "http://sellezo.com/sequence/Notifications/EngineEventNotification";
        /// <summary>
        /// Chosen once in the constructor from the Enabled flag, so changing that flag later has no
        /// effect on an existing factory.
        /// </summary>
        private readonly Func<NotificationServiceOptions, Guid, string, string, INotificationService> createNotificationServiceDelegate;

        private static readonly NotificationServiceConfigurationSection notificationsConfig;
        private static readonly string scope;

        public event EventHandler<NotificationEventArgs> Receive;
        private INotificationService defaultInstance;
        private TimingOptions timingOptions;

        static SqlServiceBrokerNotificationServiceFactory()
        {
            // If the section is absent, GetSection returns null and reading Scope throws, which
            // fails type initialization.
            notificationsConfig = (NotificationServiceConfigurationSection)ConfigurationManager.GetSection("sequence.engine/notifications");
            scope = notificationsConfig.Scope;
        }

        public SqlServiceBrokerNotificationServiceFactory()
        {
            if (notificationsConfig.Enabled)
            {
                createNotificationServiceDelegate = CreateSqlServiceBrokerNotificationService;
            }
            else
            {
                createNotificationServiceDelegate = CreateDisabledNotificationService;
            }
        }

        /// <summary> Create a new NotificationService with the specified Options </summary>
        public INotificationService CreateNotificationService(NotificationServiceOptions options)
        {
            // A fresh GUID per call keeps each generated queue and service name distinct.
            return CreateNotificationService(options, Guid.NewGuid());
        }

        private INotificationService CreateNotificationService(NotificationServiceOptions options, Guid instanceId)
        {
            return createNotificationServiceDelegate(options, instanceId, defaultMessageType, defaultContract);
        }

        private INotificationService CreateSqlServiceBrokerNotificationService(NotificationServiceOptions options, Guid instanceId, string messageType, string contract)
        {
            string name = Environment.MachineName;   /*MAX 15 chars*/
            string queueName = string.Format("ssb{0}_{1}_{2:N}", options.Scope, name, instanceId);
            string serviceName = queueName;/*MAX LEN 128 chars*/
            // The name is "ssb" + scope + "_" + machine + "_" + 32 hex digits, giving 37 fixed
            // characters. With a 15-character machine name that leaves 128 - 52 = 76 for the
            // scope. A null scope formats as empty and skips the first check.
            if ((options.Scope?.Length > 76) ||
                (queueName.Length > 128))
            {
                throw new ArgumentException(
                    $"Generated ServiceBroker Service/Queue name '{queueName}' length {queueName.Length} exceeds max length {128}.\n" +
                    $"Scope '{options.Scope}' length is {options.Scope?.Length}/{76}.\n" +
                    $"Machine name '{name}' length is {name.Length}/{15}.");
            }
            // Queue and service share one name, so each service owns exactly one queue.
            var sbOptions = new ServiceBrokerOptions(
                queueName,
                serviceName,
                messageType,
                contract,
                options.Name,
                options.Scope
            );

            // timingOptions stays null until Initialize has run.
            return new SqlServiceBrokerNotificationService(
                sbOptions,
                timingOptions,
                options.ConnectivityBehavior,
                notificationsConfig.LocalOnly);
        }

        /// <summary>
        /// Ignores every argument; used when notifications are disabled in configuration.
        /// </summary>
        private static INotificationService CreateDisabledNotificationService(NotificationServiceOptions options, Guid instanceId, string messageType, string contract)
        {
            return new DisabledNotificationService();
        }

        #region WorkflowService
        protected override void Initialize(System.Collections.Specialized.NameValueCollection config)
        {
            base.Initialize(config);
            timingOptions = new TimingOptions(config);
        }

        protected override void OnStarted()
        {
            base.OnStarted();

            // A configured InstanceId gives stable queue names across restarts. When it does not
            // parse as a GUID, a random one is used.
            if (!Guid.TryParse(notificationsConfig.Parameters["InstanceId"], out Guid instanceId))
            {
                instanceId = Guid.NewGuid();
            }

            var defaultNotificationOptions = new NotificationServiceOptions("DefaultInstance" + instanceId.ToString("N"))
            {
                Scope = scope,
                ConnectivityBehavior = NotificationMissedMessagesBehaviorType.ResendNotifications,
            };

            // The same GUID feeds both the options name and the queue name.
            defaultInstance = CreateNotificationService(defaultNotificationOptions, instanceId);
            defaultInstance.Receive += OnDefaultInstanceReceive;
        }

        protected override void OnStopped()
        {
            base.OnStopped();

            ReleaseDefaultInstance();
        }

        /// <summary>
        /// The null check lets OnStopped and Dispose both call this without a double dispose.
        /// </summary>
        private void ReleaseDefaultInstance()
        {
            if (defaultInstance == null)
            {
                return;
            }

            // Unsubscribing first stops a disposing instance from raising events through this
            // factory.
            defaultInstance.Receive -= OnDefaultInstanceReceive;
            defaultInstance.Dispose();
            defaultInstance = null;
        }

        private void OnDefaultInstanceReceive(object sender, NotificationEventArgs e)
        {
            // The sender passed on is the default instance, not this factory.
            Receive?.Invoke(sender, e);
        }

        public void Notify(NotificationMessage message)
        {
            // Needs OnStarted to have run with no stop or dispose since; otherwise defaultInstance
            // is null.
            defaultInstance.Notify(message);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            // Cleanup of the default instance runs only while it is still held.
            ReleaseDefaultInstance();
        }
        #endregion
    }

    /// <summary>
    /// Holds three intervals from the service configuration, each one minute when missing or
    /// unparsable.
    /// </summary>
    internal sealed class TimingOptions
    {
        private static readonly TimeSpan defaultReconnectionInterval = TimeSpan.FromMinutes(1d);
        public TimeSpan ReconnectionInterval { get; }

        private static readonly TimeSpan defaultKeepAliveInterval = TimeSpan.FromMinutes(1d);
        public TimeSpan KeepAliveInterval { get; }

        private static readonly TimeSpan defaultReceiveMessagesTimeout = TimeSpan.FromMinutes(1d);
        public TimeSpan ReceiveMessagesTimeout { get; }

        /// <summary>
        /// Reads the keys "reconnectionInterval", "keepAliveInterval" and "receiveMessagesTimeout".
        /// </summary>
        internal TimingOptions(System.Collections.Specialized.NameValueCollection config)
            : this(
                GetValueOrDefault(config["reconnectionInterval"], defaultReconnectionInterval),
                GetValueOrDefault(config["keepAliveInterval"], defaultKeepAliveInterval),
                GetValueOrDefault(config["receiveMessagesTimeout"], defaultReceiveMessagesTimeout))
        { }

        internal TimingOptions(TimeSpan reconnectionInterval, TimeSpan keepAliveInterval, TimeSpan receiveMessagesTimeout)
        {
            ReconnectionInterval = reconnectionInterval;
            KeepAliveInterval = keepAliveInterval;
            ReceiveMessagesTimeout = receiveMessagesTimeout;
        }

        private static TimeSpan GetValueOrDefault(string value, TimeSpan defaultValue)
        {
            // TimeSpan parsing reads "00:00:30" as 30 seconds but a bare "30" as 30 days. A null
            // value fails to parse and yields the default.
            return TimeSpan.TryParse(value, out TimeSpan result) ? result : defaultValue;
        }
    }
}
