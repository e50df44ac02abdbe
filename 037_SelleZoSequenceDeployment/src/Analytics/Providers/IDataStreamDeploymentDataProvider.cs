namespace SelleZo.Sequence.Deployment.Analytics.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Data.Common;

    using SelleZo.Sequence.Data;
    using SelleZo.Sequence.Utility;

    #region Provider methods

    /// <summary>
    /// Deployment data provider interface.
    /// </summary>
    public interface IDataStreamDeploymentDataProvider : IDataProvider
    {
        /// <summary>
        /// Gets the workflow deployment versions.
        /// </summary>
        /// <returns></returns>
        IEnumerable<DataStreamDeploymentVersion> GetDeploymentVersions(Guid dataStreamId);

        /// <summary>
        /// Gets the workflow deployment version by id.
        /// </summary>
        /// <param name="versionId">The version id.</param>
        /// <param name="dataStreamId">The data stream id.</param>
        /// <returns></returns>
        DataStreamDeploymentVersion GetDeploymentVersion(int versionId, Guid dataStreamId);

        /// <summary>
        /// Gets the workflow deployment version by name.
        /// </summary>
        /// <param name="name">Name of the data stream.</param>
        /// <param name="dataStreamId">The data stream id.</param>
        /// <returns></returns>
        DataStreamDeploymentVersion GetDeploymentVersion(string name, Guid dataStreamId);

        /// <summary>
        /// Adds a workflow deployment version.
        /// </summary>
        /// <param name="version">The workflow deployment version.</param>
        /// <param name="package">The deployment package content.</param>
        /// <param name="contentType">The file name.</param>
        void AddDeploymentVersion(DataStreamDeploymentVersion version, byte[] package, string contentType);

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
    /// Yields each database object paired with the script statements made for it.
    /// </summary>
    internal interface IDataStreamDeploymentDataProviderInternal : IDataProvider
    {
        IEnumerable<Pair<DatabaseObject, StringCollection>> ScriptDatabaseObjectsWithDependencies(IEnumerable<DatabaseObject> databaseObjects);
    }
    #endregion
}
