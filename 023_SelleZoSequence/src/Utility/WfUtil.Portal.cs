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
        internal static ActivityImageAttribute GetActivityImageAttribute(Activity activity)
        {
            return GetActivityImageAttribute(activity.GetType());
        }
    }
}
