namespace SelleZo.Sequence.Deployment.Solutions
{
    using System;

    /// <summary>
    /// Defines a deployment definition for solutions.
    /// </summary>
    public abstract class SolutionDeploymentDefinition : DeploymentDefinition
    {
        /// <summary>
        /// Sets the solution id as given; an empty Guid is not rejected here.
        /// </summary>
        internal SolutionDeploymentDefinition(string packagePath, string sharedResourcesPath, Guid solutionId)
            : base(packagePath, sharedResourcesPath)
        {
            SolutionId = solutionId;
        }

        /// <summary>
        /// Gets the solution identifier.
        /// </summary>
        /// <value>
        /// The solution identifier.
        /// </value>
        internal Guid SolutionId { get; private set; }
    }
}
