using System;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Jobs.Runtime.Utility
{
    internal static class TypeExtensions
    {
        /// <summary>
        /// The activity metadata (type id, group) declared on an activity type or its bases.
        /// </summary>
        internal static ActivityMetadataAttribute GetActivityMetadata(this Type activityType)
        {
            return (ActivityMetadataAttribute)Attribute.GetCustomAttribute(activityType, typeof(ActivityMetadataAttribute), true);
        }
    }
}
