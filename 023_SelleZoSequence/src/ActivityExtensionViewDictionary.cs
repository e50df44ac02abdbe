/*
 * Extension-view dictionary built over an activity view's activity. Every view it initializes that
 * derives from ActivityExtensionView receives the view's owning instance; other views are left
 * untouched.
 */
namespace SelleZo.Sequence
{
    internal sealed class ActivityExtensionViewDictionary : WorkflowElementExtensionViewDictionary
    {
        private ActivityView activity;

        internal ActivityExtensionViewDictionary(ActivityView activity)
            : base(activity.Activity)
        {
            this.activity = activity;
        }

        protected override void InitializeView(object view)
        {
            if (view is ActivityExtensionView)
                ((ActivityExtensionView)view).SetActivityInstance(activity.Owner);
        }
    }
}
