/*
 * Provides one shared scheduler factory that ignores the requested priority and always returns the
 * default thread-pool TaskScheduler. Releasing a scheduler does nothing, because this factory
 * never creates one.
 */
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs
{
    internal sealed class DefaultTaskSchedulerFactory : ITaskSchedulerFactory
    {
        /// <summary>
        /// The constructor is private, so the static Instance is the only object of this type.
        /// </summary>
        private DefaultTaskSchedulerFactory()
        {
        }

        internal static ITaskSchedulerFactory Instance
        {
            get { return instance; }
        }
        TaskScheduler ITaskSchedulerFactory.CreateTaskScheduler(int priority)
        {
            return TaskScheduler.Default;
        }
        void ITaskSchedulerFactory.ReleaseTaskScheduler(TaskScheduler taskScheduler)
        {
        }

        private static ITaskSchedulerFactory instance = new DefaultTaskSchedulerFactory();
    }
}
