using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Utility
{
    internal static class TaskUtility
    {
        private static readonly Task completedTask = Task.FromResult<object>(null);

        /// <summary>
        /// A task that has already run to completion.
        /// </summary>
        internal static Task GetCompletedTask()
        {
            return completedTask;
        }
    }
}
