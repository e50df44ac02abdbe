using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Deployment.Analytics.Providers;
using SelleZo.Sequence.Utility;

namespace SelleZo.Sequence.Deployment.Data
{
	/// <summary>
	/// Base for data stream deployment versions; subclasses supply the storage, while this class
	/// keeps the provider created from configuration.
	/// </summary>
	internal abstract class DataStreamDeploymentDataProvider : IDataStreamDeploymentDataProvider, IDataStreamDeploymentDataProviderInternal
	{
		private DataProvider provider;

		public void Initialize(NameValueCollection config)
		{
			// Call once before use; Provider stays null until this has run.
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
		/// <param name="dataStreamId">The data stream id.</param>
		/// <returns></returns>
		public abstract IEnumerable<DataStreamDeploymentVersion> GetDeploymentVersions(Guid dataStreamId);

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="versionId">The version id.</param>
		/// <param name="dataStreamId">The data stream id.</param>
		/// <returns></returns>
		public abstract DataStreamDeploymentVersion GetDeploymentVersion(int versionId, Guid dataStreamId);

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataStreamId">The data stream id.</param>
		/// <returns></returns>
		public abstract DataStreamDeploymentVersion GetDeploymentVersion(string name, Guid dataStreamId);

		/// <summary>
		/// Adds the deployment version.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="package">The package.</param>
		/// <param name="contentType">Type of the content.</param>
		public abstract void AddDeploymentVersion(DataStreamDeploymentVersion version, byte[] package, string contentType);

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
		/// The misspelled member is what subclasses override; the correctly spelled interface
		/// member below only forwards to it.
		/// </summary>
		internal abstract IEnumerable<Pair<DatabaseObject, StringCollection>> ScriptDatabaseObjectsWithDepemdencies(IEnumerable<DatabaseObject> databaseObjects);

		/// <summary>
		/// Explicit implementation, so callers must hold the internal interface to reach it.
		/// </summary>
		IEnumerable<Pair<DatabaseObject, StringCollection>> IDataStreamDeploymentDataProviderInternal.ScriptDatabaseObjectsWithDependencies(IEnumerable<DatabaseObject> databaseObjects)
		{
			// Forwards to the subclass override, keeping the interface method out of the class's
			// public surface.
			return ScriptDatabaseObjectsWithDepemdencies(databaseObjects);
		}
	}
}
