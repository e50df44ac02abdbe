// The base of the data stream deployment managers: the first commit has the workflow managers' base
// (SelleZo.Sequence.Deployment.DeploymentManager) but not this one, which its managers derive from;
// it is that base's generic manager over the data stream service and definitions.
namespace SelleZo.Sequence.Deployment.Analytics.DeploymentManagers
{
    abstract class DeploymentManager : DeploymentManager<DataStreamDeploymentService, DataStreamDeploymentDefinition, DataStreamExportDefinition, DataStreamImportDefinition, DataStreamImportType>
    {
        internal DeploymentManager(DataStreamDeploymentService service)
            : base(service)
        {
        }
    }
}
