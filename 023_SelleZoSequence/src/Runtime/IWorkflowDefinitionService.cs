/*
 * Declares read access to workflow definitions. Solutions, workflow spaces and workflows come as
 * enumerations or by Guid through Get and TryGet pairs. The data manager, extension manager,
 * factory and global variables are exposed alongside.
 */
namespace SelleZo.Sequence.Runtime {
    using System;
    using System.Collections.Generic;
    using SelleZo.Sequence.Security.AccessControl;

    public interface IWorkflowDefinitionService {
        IEnumerable<Solution> Solutions { get; }
        IEnumerable<WorkflowSpace> WorkflowSpaces { get; }
        IEnumerable<Workflow> Workflows { get; }

        SystemDataManager DataManager { get; }
        WorkflowExtensionManager ExtensionManager { get; }
        WorkflowFactory Factory { get; }
        GlobalWorkflowDefinition GlobalVariables { get; }

        Solution GetSolution(Guid solutionId);
        /// <summary>
        /// Each TryGet returns a Boolean and hands the element back through an out parameter,
        /// beside a Get taking the same Guid.
        /// </summary>
        Boolean TryGetSolution(Guid solutionId, out Solution solution);

        WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId);
        Boolean TryGetWorkflowSpace(Guid workflowSpaceId, out WorkflowSpace workflowSpace);

        Workflow GetWorkflow(Guid workflowId);
        Boolean TryGetWorkflow(Guid workflowId, out Workflow workflow);
    }
}
