/*
 * Creates a TaskScheduler for a numeric priority and takes it back when it is no longer needed.
 */
namespace SelleZo.Sequence.Jobs
{
    using System.Threading.Tasks;

    public interface ITaskSchedulerFactory
    {
        TaskScheduler CreateTaskScheduler(int priority);

        void ReleaseTaskScheduler(TaskScheduler taskScheduler);
    }
}
