using System;
using System.Linq;
using SelleZo.Sequence.ComponentModel;
using SelleZo.Sequence.Diagrams;

namespace SelleZo.Sequence.Utility
{
    /// <summary>
    /// What the workflow designer (028) asks of WfUtil: an activity type's
    /// metadata, and new unique names for activities and container shapes.
    /// </summary>
    internal static partial class WfUtil
    {
        /// <summary>
        /// The activity type's ActivityMetadata attribute; null when the type has none.
        /// </summary>
        internal static ActivityMetadataAttribute GetActivityMetadata(Type activityType, bool inherit)
        {
            return (ActivityMetadataAttribute)Attribute.GetCustomAttribute(activityType, typeof(ActivityMetadataAttribute), inherit);
        }

        internal static ActivityMetadataAttribute GetActivityMetadata(Type activityType)
        {
            return GetActivityMetadata(activityType, true);
        }

        /// <summary>
        /// A name no activity of the workflow has yet: the prefix followed by the first free number.
        /// </summary>
        internal static string GetNewActivityName(Workflow workflow, string prefix)
        {
            return GetNewName(workflow.Activities, a => a.Name, prefix);
        }

        /// <summary>
        /// A name no container shape on the workflow's diagrams has yet: the prefix followed by the first free number.
        /// </summary>
        internal static string GetNewContainerWorkflowDiagramElementName(Workflow workflow, string prefix)
        {
            return GetNewName(workflow.Diagrams.SelectMany(d => d.Elements).OfType<ContainerWorkflowDiagramElement>(), e => e.Name, prefix);
        }
    }
}
