/*
 * Turns a job host context and its configuration into a LeaderJobHostComponent. Subclasses supply
 * the group name, scope and state set name, along with the station id, comparer, assigner and
 * provider. CreateComponent builds the logger first and passes it to those hooks, then creates the
 * notification service the station talks through. The returned component is not opened here.
 */
using System.Collections.Specialized;
using SelleZo.Sequence.Jobs.Distribution.Configuration;
using SelleZo.Sequence.Logging;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Jobs.Distribution.Stations.Leaders
{
    /// <summary>
    /// Represents a base factory for a leader station job host component.
    /// </summary>
    public abstract class LeaderJobHostComponentFactory : JobHostComponentFactory
    {
        protected abstract string GroupName {  get; }
        protected abstract string Scope {  get; }
        protected abstract StationStatesName StationStatesName {  get; }

        protected abstract object GetStationId(JobHostContext context, NameValueCollection config);

        protected abstract IStationDetailsComparer GetStationDetailsComparer(JobHostContext context, NameValueCollection config, ILogger logger);

        protected abstract IWorkBatchAssigner GetWorkBatchAssigner(JobHostContext context, NameValueCollection config, ILogger logger);

        protected abstract IWorkBatchProvider GetWorkBatchProvider(JobHostContext context, NameValueCollection config, ILogger logger);

        public override IJobHostComponent CreateComponent(JobHostContext context, NameValueCollection config)
        {
            // ConfigUtil is built from GroupName and Scope alone. Its MessageOptions and
            // TimingOptions feed the logger metadata, the notification service and the component.
            var configUtil = new ConfigUtil(this.GroupName, this.Scope);
            var loggerFactory = context.GetService<ILoggerFactory>();
            var id = this.GetStationId(context, config);
            // The logger is created before the three hooks below because each of them receives it.
            var logger = loggerFactory.CreateLogger("SelleZo.Sequence.Jobs.Leader", new LoggerMetadata
            {
                { "scope", configUtil.MessageOptions.Scope },
                { "groupName", configUtil.MessageOptions.GroupName },
                { "jobHostName", context.Name },
                { "stationId", id }
            });

            var stationDetailsComparer = this.GetStationDetailsComparer(context, config, logger);
            var workBatchAssigner = this.GetWorkBatchAssigner(context, config, logger);
            var workBatchProvider = this.GetWorkBatchProvider(context, config, logger);

            // The notification service is named after id.ToString(), so GetStationId must not
            // return null. Its scope matches the one recorded in the logger metadata.
            var notificationService = context.GetServiceWithCheck<INotificationServiceFactory>()
                .CreateNotificationService(new NotificationServiceOptions(id.ToString())
                {
                    ConnectivityBehavior = NotificationMissedMessagesBehaviorType.FailRequest,
                    Scope = configUtil.MessageOptions.Scope
                });

            // The component receives everything it needs to build its LeaderStationContext and
            // LeaderStation when it is opened.
            return new LeaderJobHostComponent(id, stationDetailsComparer, workBatchAssigner, workBatchProvider,
                notificationService, logger, context, configUtil.MessageOptions, configUtil.TimingOptions, this.StationStatesName);
        }
    }
}
