namespace SelleZo.Sequence.Deployment.Solutions.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Data.Common;

    using SelleZo.Sequence.Data;

    #region Provider methods

    /// <summary>
    /// Deployment data provider interface.
    /// </summary>
    public interface ISolutionDeploymentDataProvider : IDataProvider
    {
        /// <summary>
        /// Gets the workflow deployment versions.
        /// </summary>
        /// <returns></returns>
        IEnumerable<SolutionDeploymentVersion> GetDeploymentVersions(Guid solutionId);

        /// <summary>
        /// Gets the workflow deployment version by id.
        /// </summary>
        /// <param name="versionId">The version id.</param>
        /// <param name="solutionId">The workflow id.</param>
        /// <returns></returns>
        SolutionDeploymentVersion GetDeploymentVersion(int versionId, Guid solutionId);

        /// <summary>
        /// Looks a version up by name within the given solution.
        /// </summary>
        SolutionDeploymentVersion GetDeploymentVersion(string name, Guid solutionId);

        /// <summary>
        /// Adds a workflow deployment version.
        /// </summary>
        /// <param name="version">The workflow deployment version.</param>
        /// <param name="package">The deployment package content.</param>
        /// <param name="contentType">The file name.</param>
        void AddDeploymentVersion(SolutionDeploymentVersion version, byte[] package, string contentType);

        /// <summary>
        /// Updates a workflow deployment version.
        /// </summary>
        /// <param name="versionId">The version id.</param>
        /// <param name="comments">The comments describing the workflow package version.</param>
        /// <param name="remarks">The deployment remarks.</param>
        void UpdateDeploymentVersion(int versionId, string comments, string remarks);

        /// <summary>
        /// Deletes a workflow deployment version.
        /// </summary>
        /// <param name="versionId">The version id.</param>
        void DeleteDeploymentVersion(int versionId);

        /// <summary>
        /// Gets a workflow deployment version package.
        /// </summary>
        /// <param name="versionId">The version id.</param>
        /// <param name="contentType">The file name.</param>
        /// <returns></returns>
        byte[] GetDeploymentVersionPackage(int versionId, out string contentType);
    }

    #endregion
}
