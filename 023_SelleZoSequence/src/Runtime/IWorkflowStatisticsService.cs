namespace SelleZo.Sequence.Runtime
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Workflow statistics service contract.
    /// </summary>
    public interface IWorkflowStatisticsService
    {
        /// <summary>
        /// Gets workflow statistics.
        /// </summary>
        /// <param name="workflow">Workflow.</param>
        /// <returns>Statistic values.</returns>
        IDictionary<string, double> GetWorkflowStatistics(Workflow workflow);
        /// <summary>
        /// Calculates statistic item.
        /// </summary>
        /// <param name="statisticItem">Statistic item.</param>
        /// <returns>Statistic value.</returns>
        double CalculateStatistics(WorkflowStatisticItem statisticItem);
        /// <summary>
        /// Validates statistic expression.
        /// </summary>
        /// <param name="workflowId">Workflow id.</param>
        /// <param name="expression">Statistic expression.</param>
        /// <returns>Validation result.</returns>
        bool ValidateStatisticsExpression(Guid workflowId, string expression);
    }
}
