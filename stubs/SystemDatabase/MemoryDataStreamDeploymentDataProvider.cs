using System;
using SelleZo.Sequence.Deployment.Analytics;
using SelleZo.Sequence.Deployment.Analytics.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the data streams' deployment versions, kept in memory (see
	/// <see cref="MemoryDeploymentVersions{TVersion}"/>).
	/// It is listed by name: "SystemDatabase.MemoryDataStreamDeploymentDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryDataStreamDeploymentDataProvider : MemoryDeploymentVersions<DataStreamDeploymentVersion>, IDataStreamDeploymentDataProvider
	{
		protected override int IdOf(DataStreamDeploymentVersion version) { return version.Id; }
		protected override void Number(DataStreamDeploymentVersion version, int id) { version.Id = id; }
		protected override Guid OwnerOf(DataStreamDeploymentVersion version) { return version.DataStreamId; }
		protected override string NameOf(DataStreamDeploymentVersion version) { return version.Name; }

		protected override void Note(DataStreamDeploymentVersion version, string comments, string remarks)
		{
			version.Comments = comments;
			version.Remarks = remarks;
		}
	}
}
