/*
 * Extends IDataProvider with a single call that runs a named statistics query for a workflow and
 * returns a double.
 */
namespace SelleZo.Sequence.Providers
{
    using SelleZo.Sequence.Data;
    using System;

    internal interface IWorkflowStatisticsDataProvider : IDataProvider
    {
        double ExecuteStatisticsQuery(Guid workflowId, string statisticsName, string query);
    }
}
