using SelleZo.Sequence.Deployment.DeploymentManagers;

namespace SelleZo.Sequence.Deployment
{
    using System;

    /// <summary>
    /// Defines a deployment definition for workflows.
    /// </summary>
    public abstract class WorkflowDeploymentDefinitions : DeploymentDefinition
    {
        /// <summary>
        /// Sets the workflow id as given; an empty Guid is not rejected here, so callers needing a
        /// real id should check it first.
        /// </summary>
        internal WorkflowDeploymentDefinitions(string packagePath, string sharedResourcesPath, Guid workflowId)
            : base(packagePath, sharedResourcesPath)
        {
            WorkflowId = workflowId;
        }
        /// <summary>
        /// Gets the workflow identifier.
        /// </summary>
        /// <value>
        /// The workflow identifier.
        /// </value>
        internal Guid WorkflowId { get; private set; }
    }
}
