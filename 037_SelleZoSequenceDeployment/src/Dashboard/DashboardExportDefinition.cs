// The items a dashboard package is made of (for IDashboardDeploymentService.CreateExportDefinitions
// and the dashboard deployment managers).
namespace SelleZo.Sequence.Deployment.Dashboard
{
    public class DashboardExportDefinition : DashboardDeploymentDefinition
    {
        internal DashboardExportDefinition(string packagePath, string sharedResourcesPath, DashboardDeploymentItemCollection items)
            : base(packagePath, sharedResourcesPath)
        {
            Items = items ?? new DashboardDeploymentItemCollection();
        }

        public DashboardDeploymentItemCollection Items { get; private set; }
    }
}
