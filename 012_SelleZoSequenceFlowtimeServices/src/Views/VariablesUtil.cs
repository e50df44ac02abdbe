/*
 * Reads workflow variables from the engine's definition service: the items of the global variable
 * definition, and the visible variables of one workflow space. The service is fetched from the
 * runtime engine on each access.
 */
namespace SelleZo.Sequence.Flowtime.Services.Views
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SelleZo.Sequence.Runtime;

    internal static class VariablesUtil
    {
        private static IWorkflowEngine Engine
        {
            get
            {
                return WorkflowRuntime.Engine;
            }
        }
        
        private static IWorkflowDefinitionService WorkflowDefinitionService
        {
            get
            {
                return Engine.GetService<IWorkflowDefinitionService>();
            }
        }

        internal static IEnumerable<WorkflowVariable> GetGlobalVariables()
        {
            var globalVariables = WorkflowDefinitionService.GlobalVariables as GlobalWorkflowVariableDefinition;
            return globalVariables.Items;
        }

        internal static IEnumerable<WorkflowVariable> GetWorkflowVariables(Guid workflowSpaceId)
        {
            WorkflowSpace workflowSpace;
            if (WorkflowDefinitionService.TryGetWorkflowSpace(workflowSpaceId, out workflowSpace))
            {
                // Only variables marked visible are returned; the filter runs lazily when the
                // sequence is enumerated.
                return workflowSpace.Variables.Where(vr => vr.IsVisible);
            }

            // An unknown space id gives null rather than an empty sequence, so callers must check
            // for it.
            return null;
        }
    }
}
