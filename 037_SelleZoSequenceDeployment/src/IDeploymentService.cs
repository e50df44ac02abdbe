namespace SelleZo.Sequence.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Reflection;

    using SelleZo.Sequence.Deployment.ComponentModel.Validation;
    using SelleZo.Sequence.Deployment.Mappings;
    using SelleZo.Sequence.Deployment.ComponentModel;

    /// <summary>
    /// Public entry point for workflow packages: listing, wizard definitions, export, import,
    /// versioning, validation and mappings.
    /// </summary>
    public interface IDeploymentService
    {
        /// <summary>
        ///  This method gets the list of objects contained in the workflow package
        /// </summary>        
        string GetObjectsListFromPackage(string packagePath, ImportType importType);
        
        /// <summary>
        ///  This method is called during deploy step "Choose Objects2 in the deployment wizard 
        /// </summary>  
        DeploymentDefinition CreateImportDefinitions(string objectsXml, string packagePath, string sharedResourcesPath,
            ImportType importType);

        /// <summary>
        ///  This method is called during deploy step "Choose Objects" in the deployment wizard 
        /// </summary>        
        DeploymentDefinition CreateExportDefinitions(string packagePath, string sharedResourcesPath, Guid workflowId);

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
        byte[] Export(DeploymentDefinition definition);

        /// <summary>
        /// Imports all the specified elements of the workflow package
        /// </summary>
        /// <param name="definition">The deployment definition that describes the package import.</param>
        void Import(DeploymentDefinition definition);

        #region Versioning

        /// <summary>
        /// Gets the package versions of the speicified workflow.
        /// </summary>
        /// <param name="workflowId">The workflow identifier.</param>
        /// <returns></returns>
        IEnumerable<DeploymentVersion> GetDeploymentVersions(Guid workflowId);

        /// <summary>
        ///  This method gets the deployment version for a workflow
        /// </summary>
        /// <param name="versionId">The workflow package version identifier.</param>
        /// <param name="workflowId">The workflow id.</param>
        /// <returns></returns>
        DeploymentVersion GetDeploymentVersion(int versionId, Guid workflowId);

        /// <summary>
        /// Adds a new workflow package version
        /// </summary>
        /// <param name="version">The workflow deployment version.</param>
        /// <param name="package">The package content.</param>
        /// <param name="fileName">The file name.</param>
        void AddDeploymentVersion(DeploymentVersion version, byte[] package, string fileName);

        /// <summary>
        /// Updates an existing workflow package version.
        /// </summary>
        /// <param name="versionId">The workflow package version identifier.</param>
        /// <param name="comments">The comments describing the workflow package version.</param>
        /// <param name="remarks">The deployment remarks.</param>
        void UpdateDeploymentVersion(int versionId, string comments, string remarks);

        /// <summary>
        /// Deletes the workflow package version.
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
        /// Checks a package on disk against the given workflow before import; the import type
        /// changes what counts as valid.
        /// </summary>
        bool ValidateImportedPackage(string packagePath, Guid workflowId, ImportType importType);
        /// <summary>
        /// The out message carries the reason when the package's time zone check fails.
        /// </summary>
        bool ValidateImportedPackageTimeZone(string packagePath, out string errorMessage);

        /// <summary>
        /// Kept only for existing callers; the overload taking a bool replaces the MappingType
        /// choice.
        /// </summary>
        [Obsolete("This method is obsolete. Use MemberMappingCollection GetMappings(ImportDefinitions definition, bool withPermissions) method instead.")]
        MemberMappingCollection GetMappings(ImportDefinitions definition, Mappings.MappingType mappingType);
        /// <summary>
        /// When withPermissions is true the mappings include permissions.
        /// </summary>
        MemberMappingCollection GetMappings(ImportDefinitions definition, bool withPermissions);
        /// <summary>
        /// Collects problems into the context's error list and reports overall validity.
        /// </summary>
        bool Validate(ValidationContext context, string packagePath, ImportType importType, Guid workflowId);

        /// <summary>
        /// Scans the assembly for validators to run during Validate.
        /// </summary>
        void RegisterDeploymentValidators(Assembly assembly);

        /// <summary>
        /// Returns the job host mappings needed when importing the given definitions.
        /// </summary>
        JobHostMappingCollection GetJobHostMappings(ImportDefinitions definition);
    }
}
