// Written from its callers (IDashboardDeploymentService.CreateExportDefinitions, the dashboard
// deployment managers): the items a dashboard package is made of.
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
