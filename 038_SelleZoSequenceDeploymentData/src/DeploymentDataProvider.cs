using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Providers;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Data
{
	/// <summary>
	/// Base for workflow deployment versions; it also exposes table schema, job and by-name lookups
	/// only through the internal interface.
	/// </summary>
	internal abstract class DeploymentDataProvider : IDeploymentDataProvider, IDeploymentDataProviderInternal
	{
		private DataProvider provider;

		public void Initialize(NameValueCollection config)
		{
			// Call before any query; Provider is null until then.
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
		/// Gets the deployment versions.
		/// </summary>
		/// <param name="workflowId">The workflow id.</param>
		/// <returns></returns>
		public abstract IEnumerable<DeploymentVersion> GetDeploymentVersions(Guid workflowId);

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="versionId">The version id.</param>
		/// <param name="workflowId">The workflow id.</param>
		/// <returns></returns>
		public abstract DeploymentVersion GetDeploymentVersion(int versionId, Guid workflowId);

		/// <summary>
		/// Adds the deployment version.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="package">The package.</param>
		/// <param name="contentType">Type of the content.</param>
		public abstract void AddDeploymentVersion(DeploymentVersion version, byte[] package, string contentType);

		/// <summary>
		/// Updates the comments and remarks of the specified deployment version.
		/// </summary>
		/// <param name="versionId">The identifier.</param>
		/// <param name="comments">The comments.</param>
		/// <param name="remarks">The remarks.</param>
		public abstract void UpdateDeploymentVersion(int versionId, string comments, string remarks);

		/// <summary>
		/// Deletes the deployment version with the specified identifier.
		/// </summary>
		/// <param name="versionId"></param>
		public abstract void DeleteDeploymentVersion(int versionId);

		/// <summary>
		/// Gets the deployment package content.
		/// </summary>
		/// <param name="versionId">The version id.</param>
		/// <param name="contentType">Type of the content.</param>
		/// <returns></returns>
		public abstract byte[] GetDeploymentVersionPackage(int versionId, out string contentType);

		/// <summary>
		/// The misspelled name is the override point; the interface method spelled correctly
		/// forwards here.
		/// </summary>
		internal abstract IEnumerable<Pair<DatabaseObject, StringCollection>> ScriptDatabaseObjectsWithDepemdencies(IEnumerable<DatabaseObject> databaseObjects);

		/// <summary>
		/// Internal members below are reachable from outside only through the explicit
		/// IDeploymentDataProviderInternal implementations.
		/// </summary>
		internal abstract DbTableSchema GetTableSchema(string tableName);

		internal abstract DataSet GetJobs(IEnumerable<string> jobNames);

		/// <summary>
		/// A by-name lookup kept off the public interface, unlike the by-id overload.
		/// </summary>
		internal abstract DeploymentVersion GetDeploymentVersion(string name, Guid workflowId);

		/// <summary>
		/// Scripts the database objects with depemdencies.
		/// </summary>
		/// <param name="databaseObjects">The database objects.</param>
		/// <returns></returns>
		IEnumerable<Pair<DatabaseObject, StringCollection>> IDeploymentDataProviderInternal.ScriptDatabaseObjectsWithDependencies(IEnumerable<DatabaseObject> databaseObjects)
		{
			// Forwards to the subclass implementation.
			return ScriptDatabaseObjectsWithDepemdencies(databaseObjects);
		}

		/// <summary>
		/// Gets the table schema.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <returns></returns>
		DbTableSchema IDeploymentDataProviderInternal.GetTableSchema(string tableName)
		{
			// Forwards to the subclass implementation.
			return GetTableSchema(tableName);
		}

		/// <summary>
		/// Gets the jobs.
		/// </summary>
		/// <param name="jobNames">The job names.</param>
		/// <returns></returns>
		DataSet IDeploymentDataProviderInternal.GetJobs(IEnumerable<string> jobNames)
		{
			// Forwards to the subclass implementation.
			return GetJobs(jobNames);
		}

		/// <summary>
		/// Gets the deployment version by name.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="workflowId">The workflow id.</param>
		/// <returns></returns>
		DeploymentVersion IDeploymentDataProviderInternal.GetDeploymentVersion(string name, Guid workflowId)
		{
			// Forwards to the subclass; without this the by-name lookup could not be reached from
			// outside the assembly.
			return GetDeploymentVersion(name, workflowId);
		}
	}
}
