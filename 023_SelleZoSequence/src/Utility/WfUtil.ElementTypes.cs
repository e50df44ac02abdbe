using System;
using System.ComponentModel;
using SelleZo.Sequence.ComponentModel;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// The type ids the designer's pages and handlers tell workflow elements apart by: a workflow's is its WorkflowMetadata guid, the empty guid when it has none;
    /// a form's is 00000000-0000-0000-0000-000000000202 (a link's is ...0201); an activity's is its
    /// ActivityMetadata guid (GetActivityTypeId).
    /// </summary>
    internal static partial class WfUtil
    {
        internal static readonly Guid FormTypeId = new Guid("00000000-0000-0000-0000-000000000202");

        internal static Guid GetWorkflowTypeId(Type workflowType)
        {
            WorkflowMetadataAttribute metadata = (WorkflowMetadataAttribute)Attribute.GetCustomAttribute(workflowType, typeof(WorkflowMetadataAttribute), false);
            return metadata == null ? Guid.Empty : new Guid(metadata.Guid);
        }

        internal static Guid GetFormTypeId(Type formType)
        {
            return FormTypeId;
        }

        /// <summary>The activity type's display name, or its class name when it has none.</summary>
        internal static string GetActivityDisplayName(this Activity activity)
        {
            DisplayNameAttribute displayName = (DisplayNameAttribute)TypeDescriptor.GetAttributes(activity.GetType())[typeof(DisplayNameAttribute)];
            return displayName == null || string.IsNullOrEmpty(displayName.DisplayName) ? activity.GetType().Name : displayName.DisplayName;
        }

        /// <summary>
        /// A name for a new activity of the type in the workflow: the type's display name (or class
        /// name) followed by the first number no activity of the workflow is named with.
        /// </summary>
        internal static string GetNewActivityName(Workflow workflow, Type activityType)
        {
            DisplayNameAttribute displayName = (DisplayNameAttribute)TypeDescriptor.GetAttributes(activityType)[typeof(DisplayNameAttribute)];
            string prefix = displayName == null || string.IsNullOrEmpty(displayName.DisplayName) ? activityType.Name : displayName.DisplayName;
            return GetNewName(workflow.Activities, a => a.Name, prefix);
        }
    }
}
