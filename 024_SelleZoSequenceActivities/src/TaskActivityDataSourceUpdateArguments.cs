/*
 * Carries a task, its form data and completion flags into a task data source update. Each value is
 * fixed at construction and exposed only through getters. The constructors chain downward, and the
 * all-tasks flag stays false unless the five-argument form is used.
 */
using SelleZo.Sequence.Activities.Utility;
using SelleZo.Sequence.Forms;
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities
{
    public class TaskActivityDataSourceUpdateArguments : FormActivityDataSourceUpdateArguments
    {
        private TaskInstance taskInstance;
        private bool setTaskCompleted;
        private bool setAllTasksCompleted;

        public TaskActivityDataSourceUpdateArguments(TaskInstance taskInstance, FormInstance data)
            : this(taskInstance, data, false)
        {
        }

        /// <summary>
        /// The one flag drives both form and task completion. For example, (task, data, true)
        /// yields setCompleted true, setTaskCompleted true and setAllTasksCompleted false.
        /// </summary>
        public TaskActivityDataSourceUpdateArguments(TaskInstance taskInstance, FormInstance data, bool setCompleted)
            : this(taskInstance, data, setCompleted, setCompleted)
        {
        }

        /// <summary>
        /// The two flags can differ here, for example completing the task without marking the form
        /// completed.
        /// </summary>
        public TaskActivityDataSourceUpdateArguments(TaskInstance taskInstance, FormInstance data, bool setCompleted, bool setTaskCompleted)
            : this(taskInstance, data, setCompleted, setTaskCompleted, false)
        {
        }

        public TaskActivityDataSourceUpdateArguments(TaskInstance taskInstance, FormInstance data, bool setCompleted, bool setTaskCompleted, bool setAllTasksCompleted)
            : base(data, setCompleted)
        {
            this.taskInstance = taskInstance;
            this.setTaskCompleted = setTaskCompleted;
            this.setAllTasksCompleted = setAllTasksCompleted;
        }

        public TaskInstance TaskInstance
        {
            get { return this.taskInstance; }
        }

        public bool SetTaskCompleted
        {
            get { return this.setTaskCompleted; }
        }

        /// <summary>
        /// Returns the flag from the five-argument constructor, which is false for every shorter
        /// overload.
        /// </summary>
        public bool SetAllTasskCompleted
        {
            get { return this.setAllTasksCompleted; }
        }
    }
}
