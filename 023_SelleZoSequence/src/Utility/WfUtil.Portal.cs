using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Activity lookups of the runtime portal's diagram (073).
    /// </summary>
    internal static partial class WfUtil
    {
        /// <summary>
        /// The display name the activity's type declares, else the type's name.
        /// </summary>
        internal static string GetActivityDisplayName(Activity activity)
        {
            var displayName = (DisplayNameAttribute)Attribute.GetCustomAttribute(activity.GetType(), typeof(DisplayNameAttribute), true);
            return displayName != null && !string.IsNullOrEmpty(displayName.DisplayName) ? displayName.DisplayName : activity.GetType().Name;
        }

        internal static ActivityImageAttribute GetActivityImageAttribute(Activity activity)
        {
            return GetActivityImageAttribute(activity.GetType());
        }
    }
}
