using System;
using SelleZo.Sequence.Jobs.Data;
using SelleZo.Sequence.Jobs.Notifications;
using SelleZo.Sequence.Jobs.Runtime.Data;
using SelleZo.Sequence.MBus;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Security;

namespace SelleZo.Sequence.Jobs.Runtime
{
    /// <summary>
    /// Represents a Job Runtime <see cref="WorkflowEngineService"/>.
    /// </summary>
    /// <seealso cref="SelleZo.Sequence.Runtime.WorkflowEngineService" />
    /// <seealso cref="IServiceProvider" />
    /// <seealso cref="ICredentialProvider" />
    public sealed class JobWorkflowEngineService : WorkflowEngineService, IServiceProvider, ICredentialProvider
    {
        private bool initialized;
        private IMessageBus bus;
        private QueuedTaskSchedulerFactory taskSchedulerFactory;
        private JobHost host;

        /// <summary>
        /// Initializes a new instance of the <see cref="JobWorkflowEngineService"/> class.
        /// </summary>
        public JobWorkflowEngineService()
        {
        }

        /// <summary>
        /// Gets the job host context.
        /// </summary>
        /// <value>
        /// The host.
        /// </value>
        public JobHostContext Host
        {
            // Throws NullReferenceException if read before the first OnStarted, because host is
            // only created there; after Dispose it is set back to null.
            get { return host.Context; }
        }

        /// <summary>
        /// Gets the service object of the specified type.
        /// </summary>
        /// <param name="serviceType">An object that specifies the type of service object to get.</param>
        /// <returns>
        /// A service object of type <paramref name="serviceType" />.-or- null if there is no service object of type <paramref name="serviceType" />.
        /// </returns>
        public object GetService(Type serviceType)
        {
            if (serviceType == typeof(IJobHostDataProvider))
            {
                var provider = Engine.GetServiceWithCheck<IWorkflowPersistenceService>();
                return provider.GetProvider(serviceType);
            }

            if (serviceType == typeof(IJobRuntimeDataProvider))
            {
                var provider = Engine.GetServiceWithCheck<IWorkflowPersistenceService>();
                return provider.GetProvider(serviceType);
            }

            if (serviceType == typeof(ITaskSchedulerFactory))
            {
                // A scheduler factory registered with the engine takes precedence; the local
                // queued factory is only the fallback.
                return Engine.GetService(serviceType) ?? taskSchedulerFactory;
            }

            if (serviceType == typeof(ICredentialProvider))
            {
                return this;
            }

            if (serviceType == typeof(IMessageBus))
            {
                return bus;
            }

            // Any type not handled above is resolved by the engine, so this returns null wherever
            // the engine does.
            return Engine.GetService(serviceType);
        }

        /// <summary>
        /// Called when service has started.
        /// </summary>
        protected override void OnStarted()
        {
            // The bus, scheduler factory and host are built once per instance, so a stop followed
            // by a start reopens the same host rather than creating a new one.
            if (!initialized)
            {
                bus = new MessageBus();
                // MaxConcurrencyLevel is read from the configuration only on the first start; a
                // later change takes effect only on a new instance.
                taskSchedulerFactory = new QueuedTaskSchedulerFactory(Configuration.JobsConfigurationSection.Current.MaxConcurrencyLevel);

                host = new JobHost(this);
                initialized = true;
            }

            host.Open();

            // The handler is attached after host.Open so that notifications do not reach a host
            // that has not been opened.
            var notificationService = this.GetService<INotificationService>();
            if (notificationService != null)
            {
                notificationService.Receive += OnNotificationReceive;
            }

            base.OnStarted();
        }

        /// <summary>
        /// Called when service has stopped.
        /// </summary>
        protected override void OnStopped()
        {
            // The handler is detached before the host is closed, so notifications stop reaching
            // the host before Close.
            var notificationService = this.GetService<INotificationService>();
            if (notificationService != null)
            {
                notificationService.Receive -= OnNotificationReceive;
            }

            if (host != null)
            {
                host.Close();
            }

            base.OnStopped();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (host != null)
            {
                host.Dispose();
                host = null;
                // The scheduler factory is released only when a host existed, so a second Dispose
                // call finds host null and does nothing here.
                var factory = (IDisposable)taskSchedulerFactory;
                if (factory != null)
                {
                    factory.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void OnNotificationReceive(object sender, NotificationEventArgs e)
        {
            if (e.Message is NotificationMessage<JobStoreNotification>)
            {
                var notification = ((NotificationMessage<JobStoreNotification>)e.Message).Value;
                // A notification is handled when either its group name or its host name matches,
                // compared without regard to case, so a group-wide notification reaches every host
                // in that group.
                if (string.Equals(notification.JobHostGroupName, host.HostGroupName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(notification.JobHostName, host.Name, StringComparison.OrdinalIgnoreCase))
                {
                    host.Manager.ProcessNotification(notification);
                }
            }
            else if (e.Message is NotificationMessage<JobNotification>)
            {
                var notification = ((NotificationMessage<JobNotification>)e.Message).Value;
                if (string.Equals(notification.JobHostGroupName, host.HostGroupName, StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(notification.JobHostName, host.Name, StringComparison.OrdinalIgnoreCase))
                {
                    host.Manager.ProcessNotification(notification);
                }
            }
        }

        #region ICredentialProvider Members

        global::System.Net.NetworkCredential ICredentialProvider.GetCredential(string credentialName)
        {
            return CredentialDefinition.GetCredential(Engine, credentialName).ToNetworkCredential();
        }

        /// <summary>
        /// Only NetworkCredential is supported; any other T throws NotSupportedException.
        /// </summary>
        T ICredentialProvider.GetCredential<T>(string credentialName)
        {
            if (typeof(T) == typeof(global::System.Net.NetworkCredential))
            {
                // The double cast through object is needed because T cannot be converted to
                // NetworkCredential directly.
                return (T)(object)((ICredentialProvider)this).GetCredential(credentialName);
            }
            throw new NotSupportedException();
        }

        #endregion ICredentialProvider Members
    }
}
