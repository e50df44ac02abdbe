using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Deployment.Analytics.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the data streams' deployment versions, kept in memory: each version with
	/// its package and the package's content type, numbered from 1 in the order stored.
	/// It is listed by name: "SystemDatabase.MemoryDataStreamDeploymentDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryDataStreamDeploymentDataProvider : IDataStreamDeploymentDataProvider
	{
		internal static readonly List<Tuple<DataStreamDeploymentVersion, byte[], string>> Versions = new List<Tuple<DataStreamDeploymentVersion, byte[], string>>();

		public void Initialize(NameValueCollection config)
		{
		}

		public IEnumerable<DataStreamDeploymentVersion> GetDeploymentVersions(Guid dataStreamId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).Where(v => v.DataStreamId == dataStreamId).ToList();
		}

		public DataStreamDeploymentVersion GetDeploymentVersion(int versionId, Guid dataStreamId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).FirstOrDefault(v => v.Id == versionId && v.DataStreamId == dataStreamId);
		}

		public DataStreamDeploymentVersion GetDeploymentVersion(string name, Guid dataStreamId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).FirstOrDefault(v => v.Name == name && v.DataStreamId == dataStreamId);
		}

		public void AddDeploymentVersion(DataStreamDeploymentVersion version, byte[] package, string contentType)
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
				foreach (DataStreamDeploymentVersion version in Versions.Select(v => v.Item1).Where(v => v.Id == versionId))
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
