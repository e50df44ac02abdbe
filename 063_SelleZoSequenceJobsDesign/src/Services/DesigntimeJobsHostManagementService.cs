/*
 * Engine service that owns a design-time JobHost. The host starts with the engine, and table
 * definitions and data models from this assembly are registered right after it. Each job
 * definition operation builds a JobDefinitionStore over the engine's data provider and the host's
 * context, then sends a notification on the "Jobs" channel after a write. It also builds WCF
 * clients for a job host's management service, choosing a configured endpoint or a default
 * binding, and attaches a behavior built from the host's base64 secret.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.ServiceModel.Description;
using SelleZo.Sequence.Runtime;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Jobs.Design.Data;
using SelleZo.Sequence.Jobs.Notifications;
using SelleZo.Sequence.Data.Modeling;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.Configuration;

using  SelleZo.Sequence.Jobs.Management;
using SelleZo.Sequence.Jobs.Design.Utility;

namespace SelleZo.Sequence.Jobs.Design.Services
{
    public sealed partial class DesigntimeJobsHostManagementService : WorkflowEngineService,IDesigntimeJobHostManagementService,IJobHostAdministrationService
    {
        #region Private Static Fields

        internal static readonly Guid TableDataSourceGuid = new Guid("578BFAA1-B813-4224-B8A4-473784EA514A");

        #endregion
        
        #region Private Fields

        /// <summary>
        /// Created in the first OnStarted and kept across later restarts; until then it is null, so
        /// Host returns null and the interface methods that read jobHost.JobHostContext need the
        /// service to have started.
        /// </summary>
        private JobHost jobHost;

        #endregion

        #region Public Methods And Properties
        
        public JobHostContext Host
        {
            get
            {
                if (jobHost != null)
                    return jobHost.JobHostContext;

                return null;
            }
        }

        #endregion

        #region Engine Life-time methods

        /// <summary>
        /// The host is started before the registrations, and an existing host is reused rather than
        /// replaced when the service starts again.
        /// </summary>
        protected override void OnStarted()
        {
            base.OnStarted();

            if (jobHost == null)
                jobHost = new JobHost(Engine);

            jobHost.Start();

            this.RegisterTableDefinitions();
            this.RegisterDataModels();
        }

        /// <summary>
        /// Stops the host before the base class runs its own stop logic, the reverse of the order
        /// used in OnStarted.
        /// </summary>
        protected override void OnStopped()
        {
            if (jobHost != null)
                jobHost.Stop();

            base.OnStopped();
        }

        #endregion

        #region Registration of metadata

        private void RegisterTableDefinitions()
        {
            Engine.GetServiceWithCheck<IWorkflowDefinitionService>().DataManager.RegisterDataSourceDefinition(this.GetType().Assembly);
        }

        private void RegisterDataModels()
        {
            Engine.GetServiceWithCheck<IEntityDataModelService>().RegisterDataModel(this.GetType().Assembly);
        }

        #endregion

        #region Engine Service methods

        /// <summary>
        /// Builds a data context over the "sys.internal:Jobs" model; the string converts to
        /// EntityNamespace on assignment.
        /// </summary>
        private DataContext GetJobsDataContext()
        {
            var dataModelService = Engine.GetService<IEntityDataModelService>();
            EntityNamespace dataModelName = "sys.internal:Jobs";
            var dataModel = dataModelService.GetDataModel(dataModelName);
            return DataContextManager.CreateDataContext(dataModel, WorkflowRuntime.Engine);
        }

        private Linq.IDataQuery GetJobHostsQuery(DataContext dataContext)
        {
            return dataContext.GetDataQuery("JobHosts");
        }

        #endregion

        #region Engine Service mapping methods

        /// <summary>
        /// Maps one JobHosts row. The Guid Id is stored as its ToString() text, and SecretKey stays
        /// base64 text until CreateJobManagementServiceClient decodes it.
        /// </summary>
        private JobHostConfiguration CreateJobHostConfigurationFromRow(Linq.IDataRow row)
        {
            Guard.ArgumentNotNull("row", row);

            var host = new JobHostConfiguration();
            host.Id = row.Field<Guid>("Id").ToString();
            host.ServerName = row.Field<string>("ServerName");
            host.ServiceName = row.Field<string>("Name");
            host.ManagementServiceUri = row.Field<string>("ManagementServiceUri");
            host.SecretKey = row.Field<string>("SecretKey");

            return host;
        }

        /// <summary>
        /// Additions and deletions go out as JobStoreNotification, while updates go out as
        /// JobNotification with the Recycle action.
        /// </summary>
        private void NotifyJobAdded(JobDefinition jobDefinition)
        {
            var notificationService = Engine.GetServiceWithCheck<INotificationService>();
            notificationService.Notify(new NotificationMessage<JobStoreNotification>("Jobs") { Value = new JobStoreNotification() {  Action = (byte)JobStoreAction.Added, JobHostName = jobDefinition.HostName, JobId = jobDefinition.Id, JobHostGroupName = jobDefinition.HostGroupName } });
        }
        
        private void NotifyJobUpdated(JobDefinition jobDefinition)
        {
            var notificationService = Engine.GetServiceWithCheck<INotificationService>();
            notificationService.Notify(new NotificationMessage<JobNotification>("Jobs") { Value = new JobNotification() { Action = (byte)JobAction.Recycle, JobHostName = jobDefinition.HostName, JobId = jobDefinition.Id, JobHostGroupName = jobDefinition.HostGroupName } });
        }

        /// <summary>
        /// Only the id is sent, so receivers of a delete can match it by JobId alone, without host
        /// or group names.
        /// </summary>
        private void NotifyJobDeleted(Guid jobId)
        {
            var notificationService = Engine.GetServiceWithCheck<INotificationService>();
            notificationService.Notify(new NotificationMessage<JobStoreNotification>("Jobs") { Value = new JobStoreNotification() { Action = (byte)JobStoreAction.Deleted, JobId = jobId } });
        }

        /// <summary>
        /// Endpoint choice, in order: a configured endpoint named for the host, for example
        /// "JobManagementServiceEndpoint_Billing" for ServiceName "Billing", which uses the address
        /// from configuration; then the generic configured endpoint with its address replaced by
        /// the host's ManagementServiceUri; and otherwise a WSHttpBinding built in code.
        /// </summary>
        private JobManagementServiceClient CreateJobManagementServiceClient(JobHostConfiguration hostConfig)
        {
            JobManagementServiceClient client = null;

            if (HasConfiguredEndpoint("JobManagementServiceEndpoint_" + hostConfig.ServiceName))
                client = new JobManagementServiceClient("JobManagementServiceEndpoint_" + hostConfig.ServiceName);
            else if (HasConfiguredEndpoint("JobManagementServiceEndpoint"))
            {
                // The URI comes from the host row; the SPN identity is the fixed value
                // "localhost".
                var endpointAddress = new EndpointAddress(new Uri(hostConfig.ManagementServiceUri), EndpointIdentity.CreateSpnIdentity("localhost"));
                client = new JobManagementServiceClient("JobManagementServiceEndpoint", endpointAddress);
            }
            else
            {
                var binding = new WSHttpBinding();
                // Raises reader quotas and message sizes to int.MaxValue (2147483647) so that
                // large management replies are not rejected by the binding's default limits.
                binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;
                binding.ReaderQuotas.MaxArrayLength = int.MaxValue;
                binding.ReaderQuotas.MaxBytesPerRead = int.MaxValue;
                binding.MaxBufferPoolSize = 2147483647;
                binding.MaxReceivedMessageSize = int.MaxValue;
                // Limits each send to 25 seconds instead of the binding default.
                binding.SendTimeout = TimeSpan.FromSeconds(25);

                var endpointAddress = new EndpointAddress(new Uri(hostConfig.ManagementServiceUri), EndpointIdentity.CreateSpnIdentity("localhost"));
                client = new JobManagementServiceClient(binding, endpointAddress);
            }

            // Added before any call opens the channel, because endpoint behaviors only take effect
            // when the channel factory opens. Convert.FromBase64String throws FormatException for
            // text that is not base64 and ArgumentNullException for null.
            client.Endpoint.Behaviors.Add(new JobManagementEndPointBehavior(Convert.FromBase64String(hostConfig.SecretKey)));
            return client;
        }

        /// <summary>
        /// Case-sensitive ordinal match against the names of the client endpoints in
        /// system.serviceModel/client.
        /// </summary>
        private static bool HasConfiguredEndpoint(string endpointName)
        {
            var clientSection = (ClientSection)ConfigurationManager.GetSection("system.serviceModel/client");
            foreach (ChannelEndpointElement endpoint in clientSection.Endpoints)
            {
                if (string.Equals(endpoint.Name, endpointName, StringComparison.Ordinal))
                    return true;
            }
            return false;
        }
        #endregion

        #region IDesigntimeJobHostManagementService Members

        /// <summary>
        /// Looks the host up by id; the ByName variant below differs only in looking it up by name.
        /// </summary>
        JobManagementServiceClient IDesigntimeJobHostManagementService.CreateJobManagementService(string jobHost)
        {
            Guard.ArgumentNotNullOrEmpty("jobhost", jobHost);

            return CreateJobManagementServiceClient(GetJobHostConfigurationById(jobHost));
        }

        JobManagementServiceClient IDesigntimeJobHostManagementService.CreateJobManagementServiceByName(string jobHost)
        {
            Guard.ArgumentNotNullOrEmpty("jobHost", jobHost);

            return CreateJobManagementServiceClient(GetJobHostConfigurationByName(jobHost));
        }

        /// <summary>
        /// Returns the first host component that is a T, or default(T) when none is; this reads
        /// jobHost, so the service must have started.
        /// </summary>
        T IDesigntimeJobHostManagementService.GetComponent<T>()
        {
            foreach (var component in jobHost.Components)
            {
                if (component is T)
                    return (T)component;
            }

            return default(T);
        }

        #endregion

        #region IDesigntimeJobHostManagementService Job Definition Members

        /// <summary>
        /// Loads the definition, flips Enabled and saves the whole definition back. The Recycle
        /// notification is sent only after the save.
        /// </summary>
        void IDesigntimeJobHostManagementService.EnableJob(Guid jobId)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);

            var job = store.GetJobDefinition(jobId);
            job.Enabled = true;
            store.UpdateJobDefinition(job);
            this.NotifyJobUpdated(job);
        }

        /// <summary>
        /// Same sequence as EnableJob, with Enabled set to false.
        /// </summary>
        void IDesigntimeJobHostManagementService.DisableJob(Guid jobId)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            var job = store.GetJobDefinition(jobId);
            job.Enabled = false;
            store.UpdateJobDefinition(job);
            this.NotifyJobUpdated(job);
        }

        /// <summary>
        /// Stores first and then notifies Added with the definition's host and group names, so no
        /// notification is sent if the store throws.
        /// </summary>
        void IDesigntimeJobHostManagementService.AddJobDefinition(JobDefinition jobDefinition)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            store.AddJobDefinition(jobDefinition);
            this.NotifyJobAdded(jobDefinition);
        }

        /// <summary>
        /// Deletes first; the notification carries only the id.
        /// </summary>
        void IDesigntimeJobHostManagementService.DeleteJobDefinition(Guid jobId)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            store.DeleteJobDefinition(jobId);
            this.NotifyJobDeleted(jobId);
        }

        /// <summary>
        /// The read operations below go to a new store each time and send no notification.
        /// </summary>
        JobDefinition IDesigntimeJobHostManagementService.GetJobDefinition(Guid jobId)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            return store.GetJobDefinition(jobId);
        }

        JobDefinition IDesigntimeJobHostManagementService.GetJobDefinition(string name)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            return store.GetJobDefinition(name);
        }
        
        IList<JobDefinition> IDesigntimeJobHostManagementService.GetJobDefinitions()
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            return store.GetJobDefinitions();
        }

        IList<JobDefinition> IDesigntimeJobHostManagementService.GetJobDefinitions(string jobHostName)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            return store.GetJobDefinitions(jobHostName);
        }

        /// <summary>
        /// Saves the definition and then sends the Recycle notification, the same as enable and
        /// disable.
        /// </summary>
        void IDesigntimeJobHostManagementService.UpdateJobDefinition(JobDefinition jobDefinition)
        {
            var store = new JobDefinitionStore(Engine.GetDataProviderWithCheck<IJobDefinitionDataProvider>(), jobHost.JobHostContext);
            store.UpdateJobDefinition(jobDefinition);
            this.NotifyJobUpdated(jobDefinition);
        }

        #endregion    

        #region IJobHostAdministrationService Members

        IEnumerable<JobHostConfiguration> IJobHostAdministrationService.GetJobHosts()
        {
            return GetJobHostConfigurations();
        }

        void IJobHostAdministrationService.StartJobHost(string jobHostId)
        {
            // Start and Stop act on the configuration object that the id lookup returns.
            GetJobHostConfigurationById(jobHostId).Start();
        }

        void IJobHostAdministrationService.StopJobHost(string jobHostId)
        {
            GetJobHostConfigurationById(jobHostId).Stop();
        }
        #endregion
    }
}
