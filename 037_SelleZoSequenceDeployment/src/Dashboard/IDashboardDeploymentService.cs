namespace SelleZo.Sequence.Deployment.Dashboard
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    /// <summary>
    /// Dashboard packages are built from selected items such as stored procedures and not from one
    /// root id.
    /// </summary>
    public interface IDashboardDeploymentService
    {
        /// <summary>
        ///  This method is called during deploy step "Choose Objects2 in the deployment wizard 
        /// </summary>        
        DashboardDeploymentDefinition CreateImportDefinitions(byte[] package, bool overwrite, string sharedResourcesPath);

        /// <summary>
        ///  This method is called during deploy step "Choose Objects" in the deployment wizard 
        /// </summary>        
        DashboardDeploymentDefinition CreateExportDefinitions(string packagePath, string sharedResourcesPath, DashboardDeploymentItemCollection items);

        #region Import/export

        /// <summary>
        /// Exports the deployment package for the dashboard
        /// </summary>
        /// <param name="definition">The deployment definition that describes the package import.</param>
        /// <returns></returns>
        byte[] Export(DashboardDeploymentDefinition definition);

        /// <summary>
        /// Imports all the specified elements of the dashboard package
        /// </summary>
        /// <param name="definition">The deployment definition that describes the package import.</param>
        void Import(DashboardDeploymentDefinition definition);
        #endregion

        /// <summary>
        /// The type names the wizard offers for selection.
        /// </summary>
        StringCollection GetDashboardDeploymentItemTypes();

        DashboardDeploymentItemCollection GetStoredProcedures();

        /// <summary>
        /// Returns the items the given item depends on so an export can include them.
        /// </summary>
        IEnumerable<DashboardDeploymentItem> GetItemDependencies(DashboardDeploymentItem item);

        /// <summary>
        /// The out content type goes with the stored bytes and is needed when serving them.
        /// </summary>
        byte[] GetDashboardDeploymentPackage(Guid id, out string contentType);

        void AddDashboardDeploymentPackage(Guid id, byte[] package, string contentType);

        DashboardDeploymentItem GetStoredProcedure(string storedProcedure);
    }
}
