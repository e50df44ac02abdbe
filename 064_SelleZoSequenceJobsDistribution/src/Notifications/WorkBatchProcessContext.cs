using System.Threading;
using LinqEx = System.Linq.Enumerable;

namespace SelleZo.Sequence.Jobs.Distribution
{
    using System;

    public class WorkBatchProcessContext
    {
        /// <summary>
        /// Built with a null job context and a token that never cancels.
        /// </summary>
        internal static WorkBatchProcessContext Empty { get; } = new WorkBatchProcessContext(WorkBatch.Empty, null, CancellationToken.None);
        
        public WorkBatch WorkBatch { get; }

        public WorkBatchReportBuilder WorkBatchReportBuilder { get; }

        public JobExecutionContext JobExecutionContext { get; }

        public CancellationToken CancellationToken { get; }

        public WorkBatchProcessContext(
            WorkBatch workBatch,
            JobExecutionContext jobExecutionContext,
            CancellationToken cancellationToken)
        {
            this.WorkBatch = workBatch ?? throw new ArgumentNullException(nameof(workBatch));
            // Each context builds a fresh report builder for its own batch.
            this.WorkBatchReportBuilder = new WorkBatchReportBuilder(workBatch);
            this.JobExecutionContext = jobExecutionContext;
            this.CancellationToken = cancellationToken;
        }
    }
}
