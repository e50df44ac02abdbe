using System;
using SelleZo.Sequence.Deployment;
using SelleZo.Sequence.Deployment.Providers;

namespace SystemDatabase
{
	/// <summary>
	/// The system database's stand-in: its store of the workflows' deployment versions, kept in memory (see
	/// <see cref="MemoryDeploymentVersions{TVersion}"/>).
	/// It is listed by name: "SystemDatabase.MemoryDeploymentDataProvider, SystemDatabase".
	/// </summary>
	internal sealed class MemoryDeploymentDataProvider : MemoryDeploymentVersions<DeploymentVersion>, IDeploymentDataProvider
	{
		protected override int IdOf(DeploymentVersion version) { return version.Id; }
		protected override void Number(DeploymentVersion version, int id) { version.Id = id; }
		protected override Guid OwnerOf(DeploymentVersion version) { return version.WorkflowId; }
		protected override string NameOf(DeploymentVersion version) { return version.Name; }

		protected override void Note(DeploymentVersion version, string comments, string remarks)
		{
			version.Comments = comments;
			version.Remarks = remarks;
		}
	}
}
