using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// What the runtime portal asks of activities.
    /// </summary>
    internal static partial class WfUtil
    {
        /// <summary>
        /// Whether a user can start the workflow by hand at this activity, as its type's metadata
        /// says; false for a type without metadata.
        /// </summary>
        internal static bool CanActivityStartWorkflowManually(Activity activity)
        {
            if (activity == null)
            {
                return false;
            }

            ActivityMetadataAttribute metadata = (ActivityMetadataAttribute)Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityMetadataAttribute), true);
            return metadata != null && metadata.CanStartWorkflowManually;
        }
    }
}
