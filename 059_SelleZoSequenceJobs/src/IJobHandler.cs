/*
 * Runs one job asynchronously from its execution context, honoring cancellation through the token.
 */
namespace SelleZo.Sequence.Jobs
{
    using System.Threading;
    using System.Threading.Tasks;

    public interface IJobHandler
    {
        Task ExecuteAsync(JobExecutionContext executionContext, CancellationToken cancellationToken);
    }
}
