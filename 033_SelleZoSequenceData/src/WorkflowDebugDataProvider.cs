/*
 * Base for providers that change a workflow instance's debug mode. Initialize builds the
 * underlying DataProvider from configuration, and subclasses read it through Provider. The
 * interface call forwards to the abstract UpdateDebugMode.
 */
namespace SelleZo.Sequence.Data
{
    using System.Collections.Specialized;
    using SelleZo.Sequence.Providers;

    internal abstract class WorkflowDebugDataProvider : IWorkflowDebugDataProvider
    {
        private DataProvider provider;

        protected DataProvider Provider
        {
            // Null until Initialize has run.
            get { return this.provider; }
        }

        #region IDataProvider Members

        void IDataProvider.Initialize(NameValueCollection config)
        {
            this.provider = DataProviderFactory.Create(config);
        }

        #endregion

        #region IWorkflowDebugDataProvider Members

        void IWorkflowDebugDataProvider.UpdateDebugMode(long workflowInstanceId, bool debugMode)
        {
            this.UpdateDebugMode(workflowInstanceId, debugMode);
        }

        #endregion

        #region Others

        internal abstract void UpdateDebugMode(long workflowInstanceId, bool debugMode);

        #endregion
    }
}
