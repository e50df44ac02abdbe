using System;
using System.Linq;
using SelleZo.Sequence.Runtime;

namespace SelleZo.Sequence.Utility
{
    internal static partial class WfUtil
    {
        /// <summary>
        /// The workflow, among those the engine's definition service knows, that holds the activity;
        /// null when none does.
        /// </summary>
        internal static Workflow GetWorkflowByActivityId(IServiceProvider engine, Guid activityId)
        {
            var definitions = (IWorkflowDefinitionService)engine.GetService(typeof(IWorkflowDefinitionService));
            return definitions == null ? null : definitions.Workflows.FirstOrDefault(w => w.GetActivity(activityId) != null);
        }

        /// <summary>
        /// The workflow, among those the engine's definition service knows, that holds the link;
        /// null when none does.
        /// </summary>
        internal static Workflow GetWorkflowByLinkId(IServiceProvider engine, Guid linkId)
        {
            var definitions = (IWorkflowDefinitionService)engine.GetService(typeof(IWorkflowDefinitionService));
            return definitions == null ? null : definitions.Workflows.FirstOrDefault(w => w.Links[linkId] != null);
        }

        /// <summary>
        /// The form of that id in the first workflow, among those the engine's definition service
        /// knows, that holds it; null when none does.
        /// </summary>
        internal static Forms.Form GetFormByFormId(IServiceProvider engine, Guid formId)
        {
            var definitions = (IWorkflowDefinitionService)engine.GetService(typeof(IWorkflowDefinitionService));
            return definitions == null ? null : definitions.Workflows.Select(w => w.GetForm(formId)).FirstOrDefault(f => f != null);
        }
    }
}
