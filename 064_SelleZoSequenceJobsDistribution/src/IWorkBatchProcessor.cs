using System;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Distribution
{
    /// <summary>
    /// Provides the ability to run a specified collection of Work Items.
    /// </summary>
    public interface IWorkBatchProcessor : IDisposable, IMightDelay
    {
        /// <summary>
        /// Processes a collection of work items.
        /// </summary>
        /// <param name="workBatchProcessContext">The context.</param>
        Task ProcessAsync(WorkBatchProcessContext workBatchProcessContext);
    }
}
