using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Deployment.Dashboard;
using SelleZo.Sequence.Deployment.Dashboard.Providers;
using SelleZo.Sequence.Data;

namespace SelleZo.Sequence.Deployment.Data
{
	/// <summary>
	/// Base for dashboard deployment data access; subclasses supply the queries, while this class
	/// holds the data provider built from configuration.
	/// </summary>
	internal abstract class DashboardDeploymentDataProvider : IDashboardDeploymentDataProvider, IDashboardDeploymentDataProviderInternal
	{
		private DataProvider provider;

		public void Initialize(NameValueCollection config)
		{
			// Must run before any query: until then Provider is null and every subclass call that
			// uses it fails.
			provider = DataProviderFactory.Create(config);
		}

		/// <summary>
		/// Gets the provider.
		/// </summary>
		/// <value>The provider.</value>
		protected DataProvider Provider
		{
			// Null until Initialize has been called.
			get { return provider; }
		}

		/// <summary>
		/// Gets the types of the dashboard deploement item.
		/// </summary>
		/// <returns></returns>
		public abstract StringCollection GetDashboardDeploymentItemTypes();

		/// <summary>
		/// Gets the stored procedures.
		/// </summary>
		/// <returns></returns>
		public abstract DashboardDeploymentItemCollection GetStoredProcedures();

		/// <summary>
		/// Gets the items dependencies.
		/// </summary>
		/// <param name="item">The item.</param>
		/// <returns></returns>
		public abstract IEnumerable<DashboardDeploymentItem> GetItemDependencies(DashboardDeploymentItem item);

		/// <summary>
		/// Gets the dashboard deployment package.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <returns></returns>
		public abstract byte[] GetDashboardDeploymentPackage(Guid id, out string contentType);

		/// <summary>
		/// Adds the dashboard deployment package.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="package">The package.</param>
		/// <param name="contentType">Type of the content.</param>
		public abstract void AddDashboardDeploymentPackage(Guid id, byte[] package, string contentType);

		/// <summary>
		/// Looks up one stored procedure by name as a dashboard deployment item.
		/// </summary>
		public abstract DashboardDeploymentItem GetStoredProcedure(string storedProcedure);

		/// <summary>
		/// Goes through the default connection rather than the configured Provider, so the script
		/// comes from the default database even if Initialize pointed elsewhere.
		/// </summary>
		StringCollection IDashboardDeploymentDataProviderInternal.ScriptStoredProcedure(string storedProcedure)
		{
			// This empty collection is always replaced by the manager's result and is never
			// returned itself.
			StringCollection result = new StringCollection();

			// The manager is disposed on leaving the block, so the returned collection must be
			// fully built before then.
			using (var manager = DbConnectionDefinition.GetDefaultConnection().CreateDataObjectManager())
			{
				result = manager.ScriptStoredProcedure(storedProcedure);
			}

			return result;
		}
	}
}
