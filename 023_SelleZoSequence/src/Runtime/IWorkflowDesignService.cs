/*
 * Declares the design-time surface over solutions, workflow spaces and workflows. It offers the
 * lookups of IWorkflowDefinitionService plus add and delete for each kind and refresh for
 * workflows. Edit contexts are requested for an element or by type and id, with events around
 * their creation. A context is submitted with options and a timeout in seconds. Design-time
 * permissions are checked or verified.
 */
namespace SelleZo.Sequence.Runtime {
    using AccessControl = SelleZo.Sequence.Security.AccessControl;
    using System;
    using System.Collections.Generic;

    public interface IWorkflowDesignService {
        IEnumerable<Solution> Solutions { get; }
        IEnumerable<WorkflowSpace> WorkflowSpaces { get; }
        IEnumerable<Workflow> Workflows { get; }

        WorkflowFactory Factory { get; }

        Solution GetSolution(Guid solutionId);
        Boolean TryGetSolution(Guid solutionId, out Solution solution);

        WorkflowSpace GetWorkflowSpace(Guid workflowSpaceId);
        Boolean TryGetWorkflowSpace(Guid workflowSpaceId, out WorkflowSpace workflowSpace);

        Workflow GetWorkflow(Guid workflowId);
        Boolean TryGetWorkflow(Guid workflowId, out Workflow workflow);

        void AddSolution(Solution solution);
        void DeleteSolution(Solution solution);

        void AddWorkflowSpace(WorkflowSpace workflowSpace);
        void DeleteWorkflowSpace(WorkflowSpace workflowSpace);

        void AddWorkflow(Workflow workflow);
        void DeleteWorkflow(Workflow workflow);
        void RefreshWorkflow(Workflow workflow);

        /// <summary>
        /// A context can be requested from an element object, or from its type with either a Guid
        /// id or a String id.
        /// </summary>
        WorkflowEditContext RequestEditContext(WorkflowElement workflowElement);
        WorkflowEditContext RequestEditContext(Type workflowElementType, Guid workflowElementId);
        WorkflowEditContext RequestEditContext(Type workflowElementType, String workflowElementId);

        /// <summary>
        /// The creating event carries WorkflowElementEventArgs, while the created event carries
        /// WorkflowContextEventArgs.
        /// </summary>
        event EventHandler<WorkflowElementEventArgs> WorkflowEditContextCreating;
        event EventHandler<WorkflowContextEventArgs> WorkflowEditContextCreated;

        /// <summary>
        /// The timeout is a plain int number of seconds.
        /// </summary>
        void SubmitChanges(WorkflowEditContext context, WorkflowEditContextSubmitOptions option, int secondsTimeout);
        
        // Access control - Design Time Permissions
        Boolean CheckDesignTimePermissions(WorkflowElement workflowElement, params AccessControl.AuthorizedActionQualifiedName[] permissionActions);
        /// <summary>
        /// The overloads take no user, an Int32 user id, or an IUserInfo. The actions are a params
        /// array, so one or more can be listed without building an array.
        /// </summary>
        Boolean CheckDesignTimePermissions(WorkflowElement workflowElement, Int32 userId, params AccessControl.AuthorizedActionQualifiedName[] permissionActions);
        Boolean CheckDesignTimePermissions(WorkflowElement workflowElement, IUserInfo user, params AccessControl.AuthorizedActionQualifiedName[] permissionActions);

        /// <summary>
        /// Verify returns nothing, in contrast to the Boolean that Check returns for the same
        /// arguments.
        /// </summary>
        void VerifyDesignTimePermissions(WorkflowElement workflowElement, params AccessControl.AuthorizedActionQualifiedName[] permissionActions);
        void VerifyDesignTimePermissions(WorkflowElement workflowElement, Int32 userId, params AccessControl.AuthorizedActionQualifiedName[] permissionActions);
        void VerifyDesignTimePermissions(WorkflowElement workflowElement, IUserInfo user, params AccessControl.AuthorizedActionQualifiedName[] permissionActions);        
    }
}
