using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: what its stores of deployment versions (of workflows, solutions and data streams)
	/// share: each version with its package and the package's content type, kept in memory and numbered from 1 in the
	/// order stored, read by its owner (the workflow, solution or data stream) and its id or name. A store names the
	/// version's members that these read and write.
	/// </summary>
	internal abstract class MemoryDeploymentVersions<TVersion>
	{
		internal static readonly List<Tuple<TVersion, byte[], string>> Versions = new List<Tuple<TVersion, byte[], string>>();

		protected abstract int IdOf(TVersion version);
		protected abstract void Number(TVersion version, int id);
		protected abstract Guid OwnerOf(TVersion version);
		protected abstract string NameOf(TVersion version);
		protected abstract void Note(TVersion version, string comments, string remarks);

		public void Initialize(NameValueCollection config)
		{
		}

		public IEnumerable<TVersion> GetDeploymentVersions(Guid ownerId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).Where(v => OwnerOf(v) == ownerId).ToList();
		}

		public TVersion GetDeploymentVersion(int versionId, Guid ownerId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).FirstOrDefault(v => IdOf(v) == versionId && OwnerOf(v) == ownerId);
		}

		public TVersion GetDeploymentVersion(string name, Guid ownerId)
		{
			lock (Versions) return Versions.Select(v => v.Item1).FirstOrDefault(v => NameOf(v) == name && OwnerOf(v) == ownerId);
		}

		public void AddDeploymentVersion(TVersion version, byte[] package, string contentType)
		{
			lock (Versions)
			{
				Number(version, Versions.Count == 0 ? 1 : Versions.Max(v => IdOf(v.Item1)) + 1);
				Versions.Add(Tuple.Create(version, package, contentType));
			}
		}

		public void UpdateDeploymentVersion(int versionId, string comments, string remarks)
		{
			lock (Versions)
				foreach (TVersion version in Versions.Select(v => v.Item1).Where(v => IdOf(v) == versionId))
					Note(version, comments, remarks);
		}

		public void DeleteDeploymentVersion(int versionId)
		{
			lock (Versions) Versions.RemoveAll(v => IdOf(v.Item1) == versionId);
		}

		public byte[] GetDeploymentVersionPackage(int versionId, out string contentType)
		{
			lock (Versions)
			{
				var version = Versions.FirstOrDefault(v => IdOf(v.Item1) == versionId);
				contentType = version == null ? null : version.Item3;
				return version == null ? null : version.Item2;
			}
		}
	}
}
