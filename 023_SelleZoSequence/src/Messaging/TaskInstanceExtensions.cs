namespace SelleZo.Sequence.Messaging
{
    using SelleZo.Sequence.Runtime;
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// Provides extension methods for <see cref="TaskInstance"/> related to reminders.
    /// </summary>
    public static class TaskInstanceExtensions
    {
        /// <summary>
        /// Gets an instance of the <see cref="TaskReminderInstance"/> class associated to the current user for the given <paramref name="taskInstance"/>.
        /// </summary>
        /// <param name="taskInstance">
        /// The task instance for which the <see cref="TaskReminderInstance"/> associated to the current user should be returned.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="taskInstance"/> is <see langword="null" />.
        /// </exception>
        /// <returns>Instance of the <see cref="TaskReminderInstance"/> class or <see langword="null" /> if none was found.</returns>
        public static TaskReminderInstance GetUserDefinedReminder(this TaskInstance taskInstance)
        {
            Guard.ArgumentNotNull(nameof(taskInstance), taskInstance);

            // Returns null rather than creating anything, so callers that need a reminder to edit
            // should use GetOrCreateUserDefinedReminder.
            return TaskReminderInstance.GetInstance(taskInstance);
        }

        /// <summary>
        /// Gets an instance of the <see cref="TaskReminderInstance"/> class associated to the current user for the given <paramref name="taskInstance"/>. If no instance is available one is created.
        /// </summary>
        /// <param name="taskInstance">
        /// The task instance for which the <see cref="TaskReminderInstance"/> associated to the current user should be returned.
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// Thrown when <paramref name="taskInstance"/> is <see langword="null" />.
        /// </exception>
        /// <exception cref="System.ArgumentException">
        /// Thrown when <paramref name="taskInstance"/> is <see cref="TaskInstance.IsCompleted">completed</see>.
        /// </exception>
        /// <returns>Instance of the <see cref="TaskReminderInstance"/> class.</returns>
        public static TaskReminderInstance GetOrCreateUserDefinedReminder(this TaskInstance taskInstance)
        {
            Guard.ArgumentNotNull(nameof(taskInstance), taskInstance);

            // The lookup runs first so a user never gets a second reminder for a task that already
            // has one stored for them.
            var taskReminder = taskInstance.GetUserDefinedReminder();
            if (taskReminder == null)
            {
                // A newly created reminder has status Created and is not persisted until Save is
                // called on it, so discarding it leaves no stored record.
                taskReminder = TaskReminderInstance.CreateInstance(taskInstance);
            }

            return taskReminder;
        }
    }
}
