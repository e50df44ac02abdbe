namespace SelleZo.Sequence.Configuration
{
    using System;
    using System.Configuration;
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents the workflow execution service configuration section.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "Custom section.")]
    public sealed class WorkflowExecutionServiceConfigurationSection : ConfigurationSection
    {
        /// <summary>
        /// Each configuration key is declared once as a static property object and shared by every
        /// instance of the section; the getters and setters index the base store by these objects,
        /// so a key renamed here must also be renamed in the matching attribute below.
        /// </summary>
        private static readonly ConfigurationProperty propRedirectMode;
        private static readonly ConfigurationProperty propDeleteInstanceSecondsTimeout;
        private static readonly ConfigurationProperty propRollbackInstanceSecondsTimeout;
        private static readonly ConfigurationProperty propExecuteInstanceSecondsTimeout;
        private static readonly ConfigurationProperty propAbortInstanceSecondsTimeout;
        private static readonly ConfigurationProperty propInstanceExecutionLimit;
        private static readonly ConfigurationProperty propInstanceExecutionRequiresTransaction;
        private static readonly ConfigurationProperty propInstanceSyncMode;
        private static readonly ConfigurationProperty propInstanceLockRetryAttempts;
        private static readonly ConfigurationProperty propInstanceLockRetryDelay;
        private static readonly ConfigurationProperty propInstanceLockDuration;

        private static readonly ConfigurationProperty propActivityInstanceUpdateBufferSize;
        private static readonly ConfigurationProperty propActivityInstanceUpdateStateBufferSize;

        private static readonly ConfigurationPropertyCollection properties;

        static WorkflowExecutionServiceConfigurationSection()
        {
            // Default values apply whenever an attribute is absent from the configuration file;
            // the four instance timeouts are whole seconds, so 300 is five minutes and the abort
            // default of 30 is half a minute.
            propRedirectMode = new ConfigurationProperty("redirectMode", typeof(WorkflowRedirectMode), WorkflowRedirectMode.All);
            propDeleteInstanceSecondsTimeout = new ConfigurationProperty("deleteInstanceSecondsTimeout", typeof(int), 300);
            propRollbackInstanceSecondsTimeout = new ConfigurationProperty("rollbackInstanceSecondsTimeout", typeof(int), 300);
            propExecuteInstanceSecondsTimeout = new ConfigurationProperty("executeInstanceSecondsTimeout", typeof(int), 300);
            propAbortInstanceSecondsTimeout = new ConfigurationProperty("abortInstanceSecondsTimeout", typeof(int), 30);
            propInstanceExecutionLimit = new ConfigurationProperty("instanceExecutionLimit", typeof(int), 1000);
            propInstanceExecutionRequiresTransaction = new ConfigurationProperty("instanceExecutionRequiresTransaction", typeof(bool), false);
            propInstanceSyncMode = new ConfigurationProperty("instanceSyncMode", typeof(WorkflowInstanceSynchronizationMode), WorkflowInstanceSynchronizationMode.PerScope);
            // With the default of 30 attempts and the default 1 second retry delay, a lock request
            // waits about 30 seconds in total before it gives up.
            propInstanceLockRetryAttempts = new ConfigurationProperty("instanceLockRetryAttempts", typeof(int), 30, ConfigurationPropertyOptions.None);
            // The value in the file is read as seconds by the converter, and the validator rejects
            // zero or negative spans, so a delay of "0" fails when the section is loaded.
            propInstanceLockRetryDelay = new ConfigurationProperty("instanceLockRetryDelay", typeof(TimeSpan), TimeSpan.FromSeconds(1d), new TimeSpanSecondsConverter(), new PositiveTimeSpanValidator(), ConfigurationPropertyOptions.None);
            // The value here is read as milliseconds, unlike the retry delay, which is read as
            // seconds. No validator is attached, so zero, which is the default, and negative
            // values are accepted as they are.
            propInstanceLockDuration = new ConfigurationProperty("instanceLockDuration", typeof(TimeSpan), TimeSpan.Zero, new TimeSpanMillisecondsConverter(), null, ConfigurationPropertyOptions.None);

            propActivityInstanceUpdateBufferSize = new ConfigurationProperty("activityInstanceUpdateBufferSize", typeof(int), 10);
            propActivityInstanceUpdateStateBufferSize = new ConfigurationProperty("activityInstanceUpdateStateBufferSize", typeof(int), 30);

            // Only the properties added to this collection are recognized by the configuration
            // system; a property declared above but left out of the collection makes its attribute
            // unknown in the file.
            properties = new ConfigurationPropertyCollection();
            properties.Add(propRedirectMode);
            properties.Add(propDeleteInstanceSecondsTimeout);
            properties.Add(propRollbackInstanceSecondsTimeout);
            properties.Add(propExecuteInstanceSecondsTimeout);
            properties.Add(propAbortInstanceSecondsTimeout);
            properties.Add(propInstanceExecutionLimit);
            properties.Add(propInstanceExecutionRequiresTransaction);
            properties.Add(propInstanceSyncMode);
            properties.Add(propInstanceLockRetryAttempts);
            properties.Add(propInstanceLockRetryDelay);
            properties.Add(propInstanceLockDuration);

            properties.Add(propActivityInstanceUpdateBufferSize);
            properties.Add(propActivityInstanceUpdateStateBufferSize);
        }

        /// <summary>
        /// Gets or sets a value indicating which workflows will be redirected.
        /// </summary>
        [ConfigurationProperty("redirectMode")]
        public WorkflowRedirectMode RedirectMode
        {
            get { return (WorkflowRedirectMode)base[propRedirectMode]; }
            set { base[propRedirectMode] = value; }
        }

        /// <summary>
        /// Gets or sets the delete instance timeout.
        /// </summary>
        /// <value>The timeout.</value>
        [ConfigurationProperty("deleteInstanceSecondsTimeout")]
        public int DeleteInstanceSecondsTimeout
        {
            get { return (int)base[propDeleteInstanceSecondsTimeout]; }
            set { base[propDeleteInstanceSecondsTimeout] = value; }
        }

        /// <summary>
        /// Gets or sets the rollback instance timeout.
        /// </summary>
        /// <value>The timeout.</value>
        [ConfigurationProperty("rollbackInstanceSecondsTimeout")]
        public int RollbackInstanceSecondsTimeout
        {
            get { return (int)base[propRollbackInstanceSecondsTimeout]; }
            set { base[propRollbackInstanceSecondsTimeout] = value; }
        }

        /// <summary>
        /// Gets or sets the execute instance timeout.
        /// </summary>
        /// <value>The timeout.</value>
        [ConfigurationProperty("executeInstanceSecondsTimeout")]
        public int ExecuteInstanceSecondsTimeout
        {
            get { return (int)base[propExecuteInstanceSecondsTimeout]; }
            set { base[propExecuteInstanceSecondsTimeout] = value; }
        }

        /// <summary>
        /// Gets or sets the abort instance timeout.
        /// </summary>
        /// <value>The timeout.</value>
        [ConfigurationProperty("abortInstanceSecondsTimeout")]
        public int AbortInstanceSecondsTimeout
        {
            get { return (int)base[propAbortInstanceSecondsTimeout]; }
            set { base[propAbortInstanceSecondsTimeout] = value; }
        }

        /// <summary>
        /// Gets or sets the instance execution limit.
        /// </summary>
        /// <value>The limit.</value>
        [ConfigurationProperty("instanceExecutionLimit")]
        public int InstanceExecutionLimit
        {
            get { return (int)base[propInstanceExecutionLimit]; }
            set { base[propInstanceExecutionLimit] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether workflow instance execution requires a transaction.
        /// </summary>
        /// <value>A <seealso cref="System.Boolean"/> value that indicates whether a transaction is required.</value>
        [ConfigurationProperty("instanceExecutionRequiresTransaction")]
        public bool InstanceExecutionRequiresTransaction
        {
            get { return (bool)base[propInstanceExecutionRequiresTransaction]; }
            set { base[propInstanceExecutionRequiresTransaction] = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating the instance synchronization mode.
        /// </summary>
        /// <value>A <see cref="WorkflowInstanceSynchronizationMode"/> value that indicates the granularity for the instance lock.</value>
        [ConfigurationProperty("instanceSyncMode")]
        public WorkflowInstanceSynchronizationMode InstanceSyncMode
        {
            get { return (WorkflowInstanceSynchronizationMode)base[propInstanceSyncMode]; }
            set { base[propInstanceSyncMode] = value; }
        }

        /// <summary>
        /// Gets or sets the number of attempts to obtain an instance lock.
        /// </summary>
        /// <value>A <see cref="System.Int32"/> value that represents the number of attempts.</value>
        [ConfigurationProperty("instanceLockRetryAttempts", IsRequired = false)]
        public int InstanceLockRetryAttempts
        {
            get { return (int)base[propInstanceLockRetryAttempts]; }
            set { base[propInstanceLockRetryAttempts] = value; }
        }

        /// <summary>
        /// Gets or sets the amount of time to wait between instance lock attempts.
        /// </summary>
        /// <value>A <see cref="TimeSpan"/> value that represents the delay.</value>
        [ConfigurationProperty("instanceLockRetryDelay", IsRequired = false)]
        public TimeSpan InstanceLockRetryDelay
        {
            get { return (TimeSpan)base[propInstanceLockRetryDelay]; }
            set { base[propInstanceLockRetryDelay] = value; }
        }

        /// <summary>
        /// Gets or sets the minimum duration of the Instance lock.
        /// </summary>
        /// <value>A <see cref="TimeSpan"/> value that represents the delay.</value>
        [ConfigurationProperty("instanceLockDuration", IsRequired = false)]
        public TimeSpan InstanceLockDuration
        {
            get { return (TimeSpan)base[propInstanceLockDuration]; }
            set { base[propInstanceLockDuration] = value; }
        }

        /// <summary>
        /// Gets or sets the size of the buffer of ActivityInstance updates
        /// </summary>
        /// <value>A <see cref="System.Int32"/> value that represents the size.</value>
        [ConfigurationProperty("activityInstanceUpdateBufferSize", IsRequired = false)]
        public int ActivityInstanceUpdateBufferSize
        {
            get { return (int)base[propActivityInstanceUpdateBufferSize]; }
            set { base[propActivityInstanceUpdateBufferSize] = value; }
        }

        /// <summary>
        /// Gets or sets the size of the buffer of ActivityInstance updates that require the
        /// workflow instance state to be updated.
        /// </summary>
        /// <value>A <see cref="System.Int32"/> value that represents the size.</value>
        [ConfigurationProperty("activityInstanceUpdateStateBufferSize", IsRequired = false)]
        public int ActivityInstanceUpdateStateBufferSize
        {
            get { return (int)base[propActivityInstanceUpdateStateBufferSize]; }
            set { base[propActivityInstanceUpdateStateBufferSize] = value; }
        }

        /// <summary>
        /// Overrides <see cref="P:ConfigurationElement.Properties"/>.
        /// </summary>
        /// <value>Returns the <see cref="T:ConfigurationPropertyCollection"/> with the properties.</value>
        protected override ConfigurationPropertyCollection Properties
        {
            // Returns the static collection, so every instance of the section shares the same
            // property definitions.
            get { return properties; }
        }
    }
}
