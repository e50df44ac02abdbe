using System;
using SelleZo.Sequence.Providers;
using System.Collections.Specialized;


namespace SelleZo.Sequence.Data
{
    /// <summary>
    /// Parent class for database specific implementations of IWorkflowStatisticsDataProvider
    /// </summary>
    internal abstract class WorkflowStatisticsDataProvider : IWorkflowStatisticsDataProvider, IDataProvider
    {
        /// <summary>
        /// Null until IDataProvider.Initialize assigns it. Unlike the execution provider, this
        /// class reads no command timeout from configuration.
        /// </summary>
        private DataProvider provider;

        protected DataProvider Provider
        {
            get { return this.provider; }
        }

        #region IDataProvider Members

        /// <summary>
        /// Initializes a data provider for Sequence.
        /// </summary>
        /// <param name="config">
        /// Named-value pairs of initialization values. These values are contained 
        /// in the settings for the data-access provider. 
        /// </param>
        void IDataProvider.Initialize(System.Collections.Specialized.NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        double IWorkflowStatisticsDataProvider.ExecuteStatisticsQuery(Guid workflowId, string statisticsName, string query)
        {
            return this.ExecuteStatisticsQuery(workflowId, statisticsName, query);
        }

        #endregion

        /// <summary>
        /// Internal rather than protected, so code in the same assembly can call it directly
        /// without going through the interface.
        /// </summary>
        internal abstract double ExecuteStatisticsQuery(Guid workflowId, string statisticsName, string query);
    }
}
