// A dashboard package to import and whether it overwrites what exists (for
// IDashboardDeploymentService.CreateImportDefinitions and the dashboard deployment managers).
namespace SelleZo.Sequence.Deployment.Dashboard
{
    public class DashboardImportDefinition : DashboardDeploymentDefinition
    {
        internal DashboardImportDefinition(byte[] package, string sharedResourcesPath, bool overwrite)
            : base(null, sharedResourcesPath)
        {
            Package = package;
            Overwrite = overwrite;
        }

        /// <summary>
        /// The package's content, as uploaded.
        /// </summary>
        internal byte[] Package { get; private set; }

        public bool Overwrite { get; private set; }
    }
}
