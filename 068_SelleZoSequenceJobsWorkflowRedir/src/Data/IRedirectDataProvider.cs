using System;
using System.Collections.Generic;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Jobs.WorkflowRedirect.Data
{
    /// <summary>
    /// The redirect job's store, which SynchronizationTracker reads and updates: the workflow instances to
    /// redirect, page by page, and the date of the last finished redirection of a work-batch
    /// provider. 082's SelleZo.Sequence.WindowsServices.BRS.Data.RedirectDataProvider implements it
    /// (SQL Server: SqlRedirectDataProvider, the background runtime service's store); the engine's
    /// persistence section lists the provider.
    /// </summary>
    public interface IRedirectDataProvider : IDataProvider
    {
        /// <summary>
        /// The ids (after lastWorkflowInstanceId, at most pageSize) of the instances of this
        /// service's share (id modulo numOfServices equals modValue) that are due between the two dates.
        /// </summary>
        IEnumerable<long> SelectWorkflowInstances(int numOfServices, int modValue, int pageSize,
            long lastWorkflowInstanceId, DateTime lastRedirectDate, DateTime currentRedirectDate);

        DateTime GetLastRedirectAt(Guid instanceId);

        void UpdateLastRedirectAt(Guid instanceId, DateTime lastRedirectAt);
    }
}
