namespace SelleZo.Sequence.Deployment.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data;
    using System.Data.Common;

    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Utility;

    #region Provider methods

    /// <summary>
    /// Deployment data provider interface.
    /// </summary>
    public interface IDeploymentDataProvider : IDataProvider
    {
        /// <summary>
        /// Gets the workflow deployment versions.
        /// </summary>
        /// <returns></returns>
        IEnumerable<DeploymentVersion> GetDeploymentVersions(Guid workflowId);

        /// <summary>
        /// Gets the workflow deployment version by id.
        /// </summary>
        /// <param name="versionId">The version id.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <returns></returns>
        DeploymentVersion GetDeploymentVersion(int versionId, Guid workflowId);

        /// <summary>
        /// Adds a workflow deployment version.
        /// </summary>
        /// <param name="version">The workflow deployment version.</param>
        /// <param name="package">The deployment package content.</param>
        /// <param name="contentType">The file name.</param>
        void AddDeploymentVersion(DeploymentVersion version, byte[] package, string contentType);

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

    #region Internal classes and interfaces

    /// <summary>
    /// Storage helpers for the deployment service that are not public.
    /// </summary>
    internal interface IDeploymentDataProviderInternal : IDataProvider
    {
        /// <summary>
        /// Yields each database object paired with the script statements made for it.
        /// </summary>
        IEnumerable<Pair<DatabaseObject, StringCollection>> ScriptDatabaseObjectsWithDependencies(IEnumerable<DatabaseObject> databaseObjects);

        /// <summary>
        /// Reads the schema of a table by name.
        /// </summary>
        DbTableSchema GetTableSchema(string tableName);

        /// <summary>
        /// Looks jobs up by name and returns them as a DataSet.
        /// </summary>
        DataSet GetJobs(IEnumerable<string> jobNames);

        /// <summary>
        /// Gets the workflow deployment version by name.
        /// </summary>
        /// <param name="name">Name of the workflow.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <returns></returns>
        DeploymentVersion GetDeploymentVersion(string name, Guid workflowId);
        
    }
    #endregion
}
