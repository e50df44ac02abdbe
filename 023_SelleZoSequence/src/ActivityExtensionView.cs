/*
 * Base for views bound to an activity instance. The instance is injected after construction, and
 * Activity is derived from it, returning null until an instance is set.
 */
namespace SelleZo.Sequence
{
    public abstract class ActivityExtensionView
    {
        private ActivityInstance activityInstance;

        protected ActivityExtensionView()
        {
        }

        protected Activity Activity
        {
            get
            {
                if (activityInstance == null)
                    return null;

                return activityInstance.Activity;
            }
        }

        protected ActivityInstance ActivityInstance
        {
            get { return activityInstance; }
        }

        /// <summary>
        /// ActivityExtensionViewDictionary calls this when it initializes a view.
        /// </summary>
        internal void SetActivityInstance(ActivityInstance activityInstance)
        {
            this.activityInstance = activityInstance;
        }
    }
}
