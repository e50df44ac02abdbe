using System;
using System.Collections.Generic;
using System.Linq;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// Activity type lookups used where workflows are drawn.
    /// </summary>
    internal static partial class WfUtil
    {
        /// <summary>
        /// The activity's type id: the stored "TypeId" (set from the type's ActivityMetadata when
        /// the activity is created), else the id the type's ActivityMetadata names, else Guid.Empty.
        /// </summary>
        internal static Guid GetActivityTypeId(Activity activity)
        {
            Guid typeId;
            if (activity.PropertyBag.TryGet("TypeId", out typeId) && typeId != Guid.Empty)
            {
                return typeId;
            }

            ActivityMetadataAttribute metadata = (ActivityMetadataAttribute)Attribute.GetCustomAttribute(activity.GetType(), typeof(ActivityMetadataAttribute), true);
            return metadata == null ? Guid.Empty : new Guid(metadata.Guid);
        }

        /// <summary>
        /// The id the activity type's ActivityMetadata names, else Guid.Empty.
        /// </summary>
        internal static Guid GetActivityTypeId<T>() where T : Activity
        {
            ActivityMetadataAttribute metadata = (ActivityMetadataAttribute)Attribute.GetCustomAttribute(typeof(T), typeof(ActivityMetadataAttribute), true);
            return metadata == null ? Guid.Empty : new Guid(metadata.Guid);
        }

        internal static ActivityImageAttribute GetActivityImageAttribute(Type activityType)
        {
            return (ActivityImageAttribute)Attribute.GetCustomAttribute(activityType, typeof(ActivityImageAttribute), true);
        }

        internal static WorkflowDiagramElementAttribute GetWorkflowDiagramElementAttribute(Type activityType)
        {
            return (WorkflowDiagramElementAttribute)Attribute.GetCustomAttribute(activityType, typeof(WorkflowDiagramElementAttribute), true);
        }

        /// <summary>
        /// The activity type's diagram element; a type that names none is drawn as a plain activity
        /// element (white, 100 x 60, resizable, its description not shown).
        /// </summary>
        internal static WorkflowDiagramElementAttribute GetWorkflowDiagramElementAttribute(Activity activity)
        {
            return GetWorkflowDiagramElementAttribute(activity.GetType())
                ?? new WorkflowDiagramElementAttribute(0xFFFFFF, 100, 60, "activity", true);
        }

        /// <summary>
        /// The prefix followed by the first number (from 1) that no item's name uses, compared
        /// without regard to case.
        /// </summary>
        internal static string GetNewName<T>(IEnumerable<T> items, Func<T, string> getName, string prefix)
        {
            var names = new HashSet<string>(items.Select(getName).Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            int number = 1;
            while (names.Contains(prefix + number))
            {
                number++;
            }
            return prefix + number;
        }
    }
}
