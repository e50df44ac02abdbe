namespace SelleZo.Sequence.Deployment.Analytics
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using SelleZo.Sequence.Deployment.ComponentModel;
    using SelleZo.Sequence.Deployment.ComponentModel.Validation;

    /// <summary>
    /// Public entry point for data stream packages; it mirrors IDeploymentService but is keyed by
    /// data stream id.
    /// </summary>
    public interface IDataStreamDeploymentService
    {
        /// <summary>
        ///  This method gets the list of objects contained in the data stream package
        /// </summary>        
        string GetObjectsListFromPackage(string packagePath, DataStreamImportType importType);

        /// <summary>
        ///  This method is called during deploy step "Choose Objects2 in the deployment wizard 
        /// </summary>  
        DataStreamDeploymentDefinition CreateImportDefinitions(string objectsXml, string packagePath, string sharedResourcesPath,
            DataStreamImportType importType);

        /// <summary>
        ///  This method is called during deploy step "Choose Objects" in the deployment wizard 
        /// </summary>        
        DataStreamDeploymentDefinition CreateExportDefinitions(string packagePath, string sharedResourcesPath, Guid dataStreamId);

        /// <summary>
        /// Exports the deployment package for the given workflow
        /// </summary>
        /// <param name="definition">The deployment definition that describes the package import.</param>
        /// <returns></returns>
        /// <remarks><para>Including package versions in the package assumes that the 
        /// import package will be uploaded in a diferrent Sequence installation.
        /// </para>
        /// <para>This function is a wrapper that makes the necessary initialization for 
        /// the really export function: DeploymentService.PackageWorkflow(..)</para></remarks>
        byte[] Export(DataStreamDeploymentDefinition definition);

        /// <summary>
        /// Imports all the specified elements of the workflow package
        /// </summary>
        /// <param name="definition">The deployment definition that describes the package import.</param>
        void Import(DataStreamDeploymentDefinition definition);

        /// <summary>
        /// Reads the data stream id straight from the package bytes without unpacking to disk.
        /// </summary>
        Guid GetDataStreamIdFromPackage(byte[] packageContent);

        #region Versioning

        /// <summary>
        /// Gets the package versions of the speicified data stream.
        /// </summary>
        /// <param name="dataStreamId">The data stream identifier.</param>
        /// <returns></returns>
        IEnumerable<DataStreamDeploymentVersion> GetDeploymentVersions(Guid dataStreamId);

        /// <summary>
        ///  This method gets the deployment version for a data stream
        /// </summary>
        /// <param name="versionId">The data stream package version identifier.</param>
        /// <param name="dataStreamId">The data stream id.</param>
        /// <returns></returns>
        DataStreamDeploymentVersion GetDeploymentVersion(int versionId, Guid dataStreamId);

        /// <summary>
        /// Gets the deployment version for a data stream.
        /// </summary>
        /// <param name="name">The data stream name.</param>
        /// <param name="dataStreamId">The data stream id.</param>
        /// <returns></returns>
        DataStreamDeploymentVersion GetDeploymentVersion(string name, Guid dataStreamId);

        /// <summary>
        /// Adds a new data stream package version
        /// </summary>
        /// <param name="version">The data stream deployment version.</param>
        /// <param name="package">The package content.</param>
        /// <param name="fileName">The file name.</param>
        void AddDeploymentVersion(DataStreamDeploymentVersion version, byte[] package, string fileName);

        /// <summary>
        /// Updates an existing data stream package version.
        /// </summary>
        /// <param name="versionId">The data stream package version identifier.</param>
        /// <param name="comments">The comments describing the data stream package version.</param>
        /// <param name="remarks">The deployment remarks.</param>
        void UpdateDeploymentVersion(int versionId, string comments, string remarks);

        /// <summary>
        /// Deletes the data stream package version.
        /// </summary>
        /// <param name="versionId">The deployment version identifier.</param>
        void DeleteDeploymentVersion(int versionId);

        /// <summary>
        /// Gets the binary .zip package of a workflow for a specific package version.
        /// </summary>
        /// <param name="versionId">The package version identifier.</param>
        /// <param name="contentType">Type of the corresponding mime file.</param>
        /// <returns></returns>
        byte[] GetDeploymentVersionPackage(int versionId, out string contentType);
        #endregion

        /// <summary>
        /// Checks a package on disk against the target data stream before import.
        /// </summary>
        bool ValidateImportedPackage(string packagePath, Guid dataStreamId, DataStreamImportType importType);
        /// <summary>
        /// The out message carries the reason when the time zone check fails.
        /// </summary>
        bool ValidateImportedPackageTimeZone(string packagePath, out string errorMessage);

        /// <summary>
        /// Collects problems into the context's error list and reports overall validity.
        /// </summary>
        bool Validate(ValidationContext context, string packagePath, DataStreamImportType importType, Guid dataStreamId);

        /// <summary>
        /// Scans the assembly for validators to run during Validate.
        /// </summary>
        void RegisterDeploymentValidators(Assembly assembly);
    }
}
