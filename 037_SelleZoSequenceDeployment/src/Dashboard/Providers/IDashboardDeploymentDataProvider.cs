/*
 * Data provider contracts for dashboard deployment. The public interface lists item types, stored
 * procedures and item dependencies, and stores or fetches packages by Guid together with a content
 * type. The internal interface scripts a stored procedure.
 */
namespace SelleZo.Sequence.Deployment.Dashboard.Providers
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;

    using SelleZo.Sequence.Data;

    #region Provider methods

    /// <summary>
    /// Deployment data provider interface.
    /// </summary>
    public interface IDashboardDeploymentDataProvider : IDataProvider
    {
        StringCollection GetDashboardDeploymentItemTypes();

        DashboardDeploymentItemCollection GetStoredProcedures();

        IEnumerable<DashboardDeploymentItem> GetItemDependencies(DashboardDeploymentItem item);

        /// <summary>
        /// The content type comes back as an out value alongside the package bytes, matching what
        /// AddDashboardDeploymentPackage takes.
        /// </summary>
        byte[] GetDashboardDeploymentPackage(Guid id, out string contentType);

        void AddDashboardDeploymentPackage(Guid id, byte[] package, string contentType);

        DashboardDeploymentItem GetStoredProcedure(string storedProcedure);
    }

    #endregion

    #region Internal classes and interfaces
    internal interface IDashboardDeploymentDataProviderInternal : IDataProvider
    {
        StringCollection ScriptStoredProcedure(string storedProcedure);
    }
    #endregion
}
