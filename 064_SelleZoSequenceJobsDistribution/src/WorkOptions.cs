/*
 * Holds the work batch size, which must be at least 1; zero or a negative value throws
 * ArgumentOutOfRangeException at construction.
 */
using System;
using JetBrains.Annotations;

namespace SelleZo.Sequence.Jobs.Distribution
{
    [PublicAPI]
    public class WorkOptions
    {
        public int WorkBatchSize { get; }

        public WorkOptions(int workBatchSize)
        {
            if (workBatchSize <= 0)
                throw new ArgumentOutOfRangeException(nameof(workBatchSize), $"{nameof(this.WorkBatchSize)} must be greater than 0.");

            this.WorkBatchSize = workBatchSize;
        }
    }
}
