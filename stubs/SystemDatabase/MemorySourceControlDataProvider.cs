using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using SelleZo.Sequence.Providers;
using SelleZo.Sequence.SourceControl;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its source control store, kept in memory: each element's check-out and its versions.
	/// Listed by name (the class is internal, as the store contracts are):
	/// "SystemDatabase.MemorySourceControlDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemorySourceControlDataProvider : ISourceControlDataProvider
	{
		readonly Dictionary<Tuple<Guid, Guid>, int> checkOuts = new Dictionary<Tuple<Guid, Guid>, int>();
		readonly Dictionary<Tuple<Guid, Guid>, List<KeyValuePair<SourceControlVersion, string>>> versions = new Dictionary<Tuple<Guid, Guid>, List<KeyValuePair<SourceControlVersion, string>>>();

		public void Initialize(NameValueCollection config)
		{
		}

		public int GetCheckedOutByUserId(Guid workflowId, Guid workflowElementId)
		{
			int userId;
			lock (checkOuts) return checkOuts.TryGetValue(Tuple.Create(workflowId, workflowElementId), out userId) ? userId : 0;
		}

		public void SetCheckedOutByUserId(Guid workflowId, Guid workflowElementId, int userId)
		{
			lock (checkOuts) checkOuts[Tuple.Create(workflowId, workflowElementId)] = userId;
		}

		List<KeyValuePair<SourceControlVersion, string>> Kept(Guid workflowId, Guid workflowElementId)
		{
			List<KeyValuePair<SourceControlVersion, string>> kept;
			if (!versions.TryGetValue(Tuple.Create(workflowId, workflowElementId), out kept))
				versions.Add(Tuple.Create(workflowId, workflowElementId), kept = new List<KeyValuePair<SourceControlVersion, string>>());
			return kept;
		}

		public int AddVersion(Guid workflowId, Guid workflowElementId, SourceControlVersion version, string definition)
		{
			lock (versions)
			{
				var kept = Kept(workflowId, workflowElementId);
				version.VersionId = kept.Count + 1;
				kept.Add(new KeyValuePair<SourceControlVersion, string>(version, definition));
				return version.VersionId;
			}
		}

		public IList<SourceControlVersion> GetVersions(Guid workflowId, Guid workflowElementId)
		{
			lock (versions) return Kept(workflowId, workflowElementId).Select(v => v.Key).ToList();
		}

		public string GetVersionDefinition(Guid workflowId, Guid workflowElementId, int versionId)
		{
			lock (versions) return Kept(workflowId, workflowElementId).Where(v => v.Key.VersionId == versionId).Select(v => v.Value).FirstOrDefault();
		}
	}
}
