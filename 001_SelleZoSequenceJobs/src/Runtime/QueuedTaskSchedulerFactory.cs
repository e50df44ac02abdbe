/*
 * Runs the tasks of any number of per-priority schedulers through one shared set of worker loops.
 * A scheduler's QueueTask puts the task into the queue for its priority, held in a sorted
 * dictionary. Enqueue starts a thread-pool loop only while fewer than maxConcurrencyLevel loops
 * run. Each loop keeps taking from the lowest-numbered nonempty queue and exits, lowering the
 * count, when all queues are empty. Queue and counter changes all happen under syncRoot, while the
 * tasks themselves execute outside it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SelleZo.Sequence.Jobs.Runtime
{
    /// <summary>
    /// The task schedulers of the jobs runtime (JobWorkflowEngineService holds it, and a job asks
    /// it for a scheduler by its priority): all jobs share one queue, run at most
    /// maxConcurrencyLevel at a time (zero: as many as the processors) and the queued task of the
    /// highest priority (JobPriority: 1 is the highest, 7 the lowest, 0 the default, taken as normal)
    /// goes first.
    /// </summary>
    internal sealed class QueuedTaskSchedulerFactory : ITaskSchedulerFactory, IDisposable
    {
        /// <summary>
        /// Priority 0 maps to this value, so default jobs queue behind priorities 1 to 3 and ahead
        /// of 5 to 7.
        /// </summary>
        private const int NormalPriority = 4;
        private readonly object syncRoot = new object();
        /// <summary>
        /// Keyed by priority number. SortedDictionary enumerates keys in ascending order, so the
        /// first nonempty queue holds the highest priority. Each entry keeps its scheduler, so the
        /// task runs under that scheduler and GetScheduledTasks can filter by it.
        /// </summary>
        private readonly SortedDictionary<int, Queue<Tuple<PriorityTaskScheduler, Task>>> queues = new SortedDictionary<int, Queue<Tuple<PriorityTaskScheduler, Task>>>();
        private readonly int maxConcurrencyLevel;
        /// <summary>
        /// Counts the RunQueued loops started and not yet exited. It is checked and changed only
        /// under syncRoot, so it never exceeds maxConcurrencyLevel.
        /// </summary>
        private int running;
        private bool disposed;

        internal QueuedTaskSchedulerFactory(int maxConcurrencyLevel)
        {
            // Zero or a negative value means one loop per processor; for example, 0 on an 8-core
            // machine lets 8 tasks run at once.
            this.maxConcurrencyLevel = maxConcurrencyLevel > 0 ? maxConcurrencyLevel : Environment.ProcessorCount;
        }

        public TaskScheduler CreateTaskScheduler(int priority)
        {
            // Returns a new scheduler on each call. Schedulers of equal priority share one queue,
            // so first-in-first-out order holds across them.
            return new PriorityTaskScheduler(this, priority == 0 ? NormalPriority : priority);
        }

        public void ReleaseTaskScheduler(TaskScheduler taskScheduler)
        {
        }

        public void Dispose()
        {
            lock (syncRoot)
            {
                disposed = true;
                // Tasks still queued are dropped, not run, and later QueueTask calls throw
                // ObjectDisposedException. Loops already running find the queues empty and exit.
                queues.Clear();
            }
        }

        private void Enqueue(PriorityTaskScheduler scheduler, Task task)
        {
            lock (syncRoot)
            {
                if (disposed)
                {
                    throw new ObjectDisposedException(GetType().Name);
                }
                Queue<Tuple<PriorityTaskScheduler, Task>> queue;
                if (!queues.TryGetValue(scheduler.Priority, out queue))
                {
                    queue = new Queue<Tuple<PriorityTaskScheduler, Task>>();
                    queues.Add(scheduler.Priority, queue);
                }
                queue.Enqueue(Tuple.Create(scheduler, task));
                // A loop starts only when a slot is free; otherwise a busy loop picks the task up
                // after its current one. Example: with a limit of 2 and two loops busy, a third
                // task waits in its queue.
                if (running < maxConcurrencyLevel)
                {
                    running++;
                    // The unsafe variant does not flow the caller's execution context to the loop
                    // thread.
                    ThreadPool.UnsafeQueueUserWorkItem(_ => RunQueued(), null);
                }
            }
        }

        private void RunQueued()
        {
            while (true)
            {
                Tuple<PriorityTaskScheduler, Task> next;
                lock (syncRoot)
                {
                    // The empty check and the decrement happen under the same lock as Enqueue's
                    // check. Otherwise Enqueue could see the limit reached while this loop is
                    // about to exit, leaving a task with no loop to run it.
                    var queue = queues.Values.FirstOrDefault(q => q.Count > 0);
                    if (queue == null)
                    {
                        running--;
                        return;
                    }
                    next = queue.Dequeue();
                }
                // Runs outside the lock so that Enqueue and other loops are not blocked.
                // TryExecuteTask stores a task's exception in the task, so the loop keeps going.
                next.Item1.Run(next.Item2);
            }
        }

        private IEnumerable<Task> GetQueued(PriorityTaskScheduler scheduler)
        {
            lock (syncRoot)
            {
                // Returns a list copied under the lock, so the caller can enumerate it while
                // queues change.
                return queues.Values.SelectMany(q => q).Where(t => t.Item1 == scheduler).Select(t => t.Item2).ToList();
            }
        }

        private sealed class PriorityTaskScheduler : TaskScheduler
        {
            private readonly QueuedTaskSchedulerFactory factory;
            private readonly int priority;

            internal PriorityTaskScheduler(QueuedTaskSchedulerFactory factory, int priority)
            {
                this.factory = factory;
                this.priority = priority;
            }

            internal int Priority
            {
                get { return priority; }
            }

            public override int MaximumConcurrencyLevel
            {
                get { return factory.maxConcurrencyLevel; }
            }

            internal void Run(Task task)
            {
                // TryExecuteTask returns false without running the task if it already ran or was
                // cancelled.
                TryExecuteTask(task);
            }

            protected override void QueueTask(Task task)
            {
                factory.Enqueue(this, task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                // Tasks run on the queue's threads only, so the concurrency limit holds.
                return false;
            }

            protected override IEnumerable<Task> GetScheduledTasks()
            {
                return factory.GetQueued(this);
            }
        }
    }
}
