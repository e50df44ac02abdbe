namespace SelleZo.Sequence.Operations
{
    using SelleZo.Sequence.Utility;

    /// <summary>
    /// The <see cref="ActivityExecutor{T}" /> class.
    /// </summary>
    /// <typeparam name="T">The <see cref="Activity" /> type.</typeparam>
    public abstract class ActivityExecutor<T> : ActivityExecutor
        where T : Activity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityExecutor{T}" /> class. 
        /// </summary>
        /// <param name="activityInstance">The <see cref="ActivityInstance" /> instance.</param>
        protected ActivityExecutor(ActivityInstance activityInstance)
            :
            base(activityInstance)
        {
            // Checked once at construction, so the unchecked cast in Activity below relies on this
            // guard.
            Guard.ArgumentIsOfType("activityInstance.Activity", typeof(T), activityInstance.Activity);
        }

        /// <summary>
        /// Gets the activity instance.
        /// </summary>
        /// <value>The <see cref="Activity"/> instance.</value>
        protected T Activity
        {
            get { return (T)this.ActivityInstance.Activity; }
        }
    }
}
