using System;
using SelleZo.Sequence.Deployment.Solutions;
using SelleZo.Sequence.Deployment.Solutions.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the solutions' deployment versions, kept in memory (see
	/// <see cref="MemoryDeploymentVersions{TVersion}"/>).
	/// It is listed by name: "SystemDatabase.MemorySolutionDeploymentDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemorySolutionDeploymentDataProvider : MemoryDeploymentVersions<SolutionDeploymentVersion>, ISolutionDeploymentDataProvider
	{
		protected override int IdOf(SolutionDeploymentVersion version) { return version.Id; }
		protected override void Number(SolutionDeploymentVersion version, int id) { version.Id = id; }
		protected override Guid OwnerOf(SolutionDeploymentVersion version) { return version.SolutionId; }
		protected override string NameOf(SolutionDeploymentVersion version) { return version.Name; }

		protected override void Note(SolutionDeploymentVersion version, string comments, string remarks)
		{
			version.Comments = comments;
			version.Remarks = remarks;
		}
	}
}
