/*
 * Holds a task instance and a fetch flag, set once in the constructor and exposed only through
 * read-only properties.
 */
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
    public class TaskActivityFetchReturnArguments
    {
        private readonly TaskInstance taskInstance;
        private readonly bool fetch;

        public TaskActivityFetchReturnArguments(TaskInstance taskInstance, bool fetch)
        {
            this.taskInstance = taskInstance;
            this.fetch = fetch;
        }

        public TaskInstance TaskInstance
        {
            get { return this.taskInstance; }
        }
        
        public bool Fetch
        {
            get { return this.fetch; }
        }
    }
}
