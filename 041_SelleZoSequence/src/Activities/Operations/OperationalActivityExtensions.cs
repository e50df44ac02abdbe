/*
 * Finds the executor of type T that an operational activity offers for an activity or task
 * instance. It returns default(T), which is null for reference types, when the instance is null or
 * its activity is not an OperationalActivity.
 */
using SelleZo.Sequence.Messaging;

namespace SelleZo.Sequence.Activities.Operations
{
    public static class OperationalActivityExtensions
    {
        public static T GetExecutor<T>(this ActivityInstance activityInstance)
        {
            if (activityInstance != null)
            {
                OperationalActivity activity = activityInstance.Activity as OperationalActivity;
                if (activity != null)
                {
                    return activity.GetExecutor<T>(activityInstance);
                }
            }

            return default(T);
        }

        public static T GetExecutor<T>(this TaskInstance taskInstance)
        {
            if (taskInstance != null)
            {
                // A task with no activity instance id has no activity to ask. The task itself, not
                // its activity instance, is passed to GetExecutor.
                if (taskInstance.ActivityInstanceId.HasValue)
                {
                    OperationalActivity activity = taskInstance.ActivityInstance.Activity as OperationalActivity;
                    if (activity != null)
                    {
                        return activity.GetExecutor<T>(taskInstance);
                    }
                }
            }

            return default(T);
        }
    }
}
