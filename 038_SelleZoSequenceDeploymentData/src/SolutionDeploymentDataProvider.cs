using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using SelleZo.Sequence.Data;
using SelleZo.Sequence.Deployment.Solutions;
using SelleZo.Sequence.Deployment.Solutions.Providers;

namespace SelleZo.Sequence.Deployment.Data
{
	/// <summary>
	/// Base for solution deployment versions; unlike the other providers it implements no internal
	/// interface and offers no database scripting.
	/// </summary>
	internal abstract class SolutionDeploymentDataProvider : ISolutionDeploymentDataProvider
	{
		private DataProvider provider;

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		/// <param name="config">The config.</param>
		public void Initialize(NameValueCollection config)
		{
			// Must run before any query; Provider stays null until then.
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
		/// <param name="solutionId">The solution id.</param>
		/// <returns></returns>
		public abstract IEnumerable<SolutionDeploymentVersion> GetDeploymentVersions(Guid solutionId);

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="versionId">The version id.</param>
		/// <param name="solutionId">The solution id.</param>
		/// <returns></returns>
		public abstract SolutionDeploymentVersion GetDeploymentVersion(int versionId, Guid solutionId);

		/// <summary>
		/// Gets the deployment version.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="solutionId">The solution id.</param>
		/// <returns></returns>
		public abstract SolutionDeploymentVersion GetDeploymentVersion(string name, Guid solutionId);

		/// <summary>
		/// Adds the deployment version.
		/// </summary>
		/// <param name="version">The version.</param>
		/// <param name="package">The package.</param>
		/// <param name="contentType">Type of the content.</param>
		public abstract void AddDeploymentVersion(SolutionDeploymentVersion version, byte[] package, string contentType);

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
	}
}
