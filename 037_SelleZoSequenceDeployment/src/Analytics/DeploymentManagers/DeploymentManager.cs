// The base of the data stream deployment managers: the generic manager of the workflow managers' base
// (SelleZo.Sequence.Deployment.DeploymentManager) over the data stream service and definitions.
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
