namespace SelleZo.Sequence.Deployment.Solutions
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using SelleZo.Sequence.Deployment.ComponentModel;
    using SelleZo.Sequence.Deployment.ComponentModel.Validation;
    using SelleZo.Sequence.Deployment.Mappings;

    /// <summary>
    /// Solution counterpart of IDeploymentService; it is internal, unlike the workflow and data
    /// stream services.
    /// </summary>
    internal interface ISolutionDeploymentService
    {
        /// <summary>
        ///  This method is called during deploy step "Choose Objects2 in the deployment wizard 
        /// </summary>  
        SolutionDeploymentDefinition CreateImportDefinitions(string packagePath, string sharedResourcesPath, SolutionImportType importType);

        /// <summary>
        ///  This method is called during deploy step "Choose Objects" in the deployment wizard 
        /// </summary>        
        SolutionDeploymentDefinition CreateExportDefinitions(string packagePath, string sharedResourcesPath, Guid solutionId);

        /// <summary>
        /// Exports the deployment package for the given solution
        /// </summary>
        /// <param name="definition">The deployment definition that describes the package import.</param>
        /// <returns></returns>
        /// <remarks><para>Including package versions in the package assumes that the 
        /// import package will be uploaded in a diferrent Sequence installation.
        /// </para>
        /// <para>This function is a wrapper that makes the necessary initialization for 
        /// the really export function: DeploymentService.PackageWorkflow(..)</para></remarks>
        byte[] Export(SolutionDeploymentDefinition definition);

        /// <summary>
        /// Imports all the specified elements of the solution package
        /// </summary>
        /// <param name="definition">The deployment definition that describes the package import.</param>
        void Import(SolutionDeploymentDefinition definition);

        #region Versioning

        /// <summary>
        /// Gets the package versions of the speicified solution.
        /// </summary>
        IEnumerable<SolutionDeploymentVersion> GetDeploymentVersions(Guid solutionId);

        /// <summary>
        ///  This method gets the deployment version for a solution
        /// </summary>
        SolutionDeploymentVersion GetDeploymentVersion(int versionId, Guid solutionId);

        /// <summary>
        /// Looks a version up by name within the given solution.
        /// </summary>
        SolutionDeploymentVersion GetDeploymentVersion(string name, Guid solutionId);

        /// <summary>
        /// Adds a new solution package version
        /// </summary>
        void AddDeploymentVersion(SolutionDeploymentVersion version, byte[] package, string fileName);

        /// <summary>
        /// Updates an existing solution package version.
        /// </summary>
        void UpdateDeploymentVersion(int versionId, string comments, string remarks);

        /// <summary>
        /// Deletes the solution package version.
        /// </summary>
        void DeleteDeploymentVersion(int versionId);

        /// <summary>
        /// Gets the binary .zip package of a solution for a specific package version.
        /// </summary>
        byte[] GetDeploymentVersionPackage(int versionId, out string contentType);
        #endregion

        /// <summary>
        /// Checks a package on disk against the target solution before import.
        /// </summary>
        bool ValidateImportedPackage(string packagePath, Guid solutionId, SolutionImportType importType);

        /// <summary>
        /// The out message carries the reason when the time zone check fails.
        /// </summary>
        bool ValidateImportedPackageTimeZone(string packagePath, out string errorMessage);

        /// <summary>
        /// Collects problems into the context's error list and reports overall validity.
        /// </summary>
        bool Validate(ValidationContext context, string packagePath, SolutionImportType importType, Guid solutionId);

        void RegisterDeploymentValidators(Assembly assembly);

        /// <summary>
        /// Returns an array of mapping collections rather than one collection.
        /// </summary>
        MemberMappingCollection[] GetMappings(SolutionImportDefinition definition);
    }
}
