using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the workflows' deployment versions, kept in memory: each version with
	/// its package and the package's content type, numbered from 1 in the order stored.
	/// It is listed by name: "SystemDatabase.MemoryDeploymentDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryDeploymentDataProvider : IDeploymentDataProvider
	{
		internal static readonly List<Tuple<DeploymentVersion, byte[], string>> Versions = new List<Tuple<DeploymentVersion, byte[], string>>();

		public void Initialize(NameValueCollection config)
		{
		}

		public IEnumerable<DeploymentVersion> GetDeploymentVersions(Guid workflowId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).Where(v => v.WorkflowId == workflowId).ToList();
		}

		public DeploymentVersion GetDeploymentVersion(int versionId, Guid workflowId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).FirstOrDefault(v => v.Id == versionId && v.WorkflowId == workflowId);
		}

		public void AddDeploymentVersion(DeploymentVersion version, byte[] package, string contentType)
		{
			lock (Versions)
			{
				version.Id = Versions.Count == 0 ? 1 : Versions.Max(v => v.Item1.Id) + 1;
				Versions.Add(Tuple.Create(version, package, contentType));
			}
		}

		public void UpdateDeploymentVersion(int versionId, string comments, string remarks)
		{
			lock (Versions)
				foreach (DeploymentVersion version in Versions.Select(v => v.Item1).Where(v => v.Id == versionId))
				{
					version.Comments = comments;
					version.Remarks = remarks;
				}
		}

		public void DeleteDeploymentVersion(int versionId)
		{
			lock (Versions) Versions.RemoveAll(v => v.Item1.Id == versionId);
		}

		public byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
		{
			lock (Versions)
			{
				var version = Versions.FirstOrDefault(v => v.Item1.Id == versionId);
				contentType = version == null ? null : version.Item3;
				return version == null ? null : version.Item2;
			}
		}
	}
}
